using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Telerik.CommonInstaller.Installation.Helpers;
using Telerik.CommonInstaller.Operations;
using Telerik.OperationFramework;
using Telerik.OperationFramework.Interfaces;
using Xunit;

namespace Telerik.CommonInstaller.Tests.Engine
{
    /// <summary>
    /// The engine tests share process-wide state (the Windows Installer table and UI handler, the
    /// resource pools, the download log), so they run one at a time.
    /// </summary>
    [CollectionDefinition("Install engine", DisableParallelization = true)]
    public class InstallEngineCollection
    {
    }

    /// <summary>
    /// Queues start infos the way ProductInstaller does and waits for their cookies.
    /// </summary>
    internal static class Sequences
    {
        public static IOperationSequenceCookie Queue(OperationManager manager, params OperationStartInfoBase[] infos)
        {
            return manager.QueueSequence(new OperationInfoDependencies(infos));
        }

        public static IOperationSequenceCookie Run(OperationManager manager, params OperationStartInfoBase[] infos)
        {
            var sequence = Queue(manager, infos);
            sequence.StartSequence();
            return WaitForEnd(sequence);
        }

        public static IOperationSequenceCookie WaitForEnd(IOperationSequenceCookie sequence)
        {
            var ended = SpinWait.SpinUntil(
                () => sequence.OperationCookies.All(c => c.OperationState == OperationState.Completed || c.OperationState == OperationState.Cancelled || c.OperationState == OperationState.Failed),
                30000);
            Assert.True(ended, "The sequence did not end.");
            return sequence;
        }

        public static InstallerMessageResult AnswerOk(string message, DialogType dialogType, InstallerMessageButtons buttons)
        {
            return InstallerMessageResult.OK;
        }
    }

    /// <summary>
    /// A temporary folder holding the Windows Installer stand-in's product table for one test.
    /// </summary>
    internal sealed class TempInstallerTable : IDisposable
    {
        private readonly string previousTable = Environment.GetEnvironmentVariable("MSI_PRODUCTS_FILE");

        public TempInstallerTable()
        {
            this.Folder = Path.Combine(Path.GetTempPath(), "engine-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(this.Folder);
            Environment.SetEnvironmentVariable("MSI_PRODUCTS_FILE", Path.Combine(this.Folder, "products.txt"));
        }

        public string Folder { get; private set; }

        /// <summary>
        /// Writes a stand-in package with the features Core and Docs.
        /// </summary>
        public string WritePackage(string fileName, Guid productCode, Guid upgradeCode, string version)
        {
            var path = Path.Combine(this.Folder, fileName);
            File.WriteAllLines(path, new[]
            {
                "ProductCode=" + productCode.ToString("B"),
                "UpgradeCode=" + upgradeCode.ToString("B"),
                "ProductName=" + Path.GetFileNameWithoutExtension(fileName),
                "ProductVersion=" + version,
                "Feature=Core",
                "Feature=Docs"
            });
            return path;
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("MSI_PRODUCTS_FILE", this.previousTable);
            Directory.Delete(this.Folder, true);
        }
    }

    /// <summary>
    /// Serves one file over HTTP on 127.0.0.1: /ok/... answers it whole, or the byte range asked
    /// for; /fail/... answers 503. Keeps each request's path, Range and Cookie headers.
    /// </summary>
    internal sealed class TestFileServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly byte[] content;

        public TestFileServer(byte[] content)
        {
            this.content = content;
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            this.BaseAddress = string.Format("http://127.0.0.1:{0}/", ((IPEndPoint)probe.LocalEndpoint).Port);
            probe.Stop();
            this.listener.Prefixes.Add(this.BaseAddress);
            this.listener.Start();
            new Thread(this.Serve) { IsBackground = true }.Start();
        }

        public string BaseAddress { get; private set; }

        public List<string> Requests { get; } = new List<string>();

        public void Dispose()
        {
            this.listener.Close();
        }

        private void Serve()
        {
            while (this.listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = this.listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }

                var request = context.Request;
                lock (this.Requests)
                {
                    this.Requests.Add(string.Join(" ", new[] { request.Url.AbsolutePath, request.Headers["Range"], request.Headers["Cookie"] }.Where(part => part != null)));
                }

                var response = context.Response;
                var first = 0L;
                var last = this.content.Length - 1L;
                if (request.Url.AbsolutePath.StartsWith("/fail/"))
                {
                    response.StatusCode = 503;
                    last = -1;
                }
                else if (request.Headers["Range"] != null)
                {
                    var bounds = request.Headers["Range"].Substring("bytes=".Length).Split('-');
                    first = long.Parse(bounds[0]);
                    last = Math.Min(last, long.Parse(bounds[1]));
                    response.StatusCode = 206;
                    response.AddHeader("Content-Range", string.Format("bytes {0}-{1}/{2}", first, last, this.content.Length));
                }

                response.ContentLength64 = last - first + 1;
                response.OutputStream.Write(this.content, (int)first, (int)(last - first + 1));
                response.Close();
            }
        }
    }
}
