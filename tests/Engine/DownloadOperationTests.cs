using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using Telerik.CommonInstaller.DataModels;
using Telerik.CommonInstaller.Operations.Download;
using Telerik.CommonInstaller.Operations.MeasuredOperations;
using Telerik.OperationFramework;
using Telerik.OperationFramework.Interfaces;
using Telerik.OperationFramework.Operation;
using Xunit;

namespace Telerik.CommonInstaller.Tests.Engine
{
    /// <summary>
    /// Downloads of an installer from the release mirrors, queued as ProductInstaller queues them.
    /// </summary>
    [Collection("Install engine")]
    public class DownloadOperationTests : IDisposable
    {
        private readonly byte[] content = Enumerable.Range(0, 300000).Select(i => (byte)(i % 251)).ToArray();
        private readonly string folder = Path.Combine(Path.GetTempPath(), "engine-downloads-" + Guid.NewGuid().ToString("N"));
        private readonly TestFileServer server;

        public DownloadOperationTests()
        {
            this.server = new TestFileServer(this.content);
        }

        public void Dispose()
        {
            DownloadOperationStartInfo.DownloadLog = null;
            this.server.Dispose();
            if (Directory.Exists(this.folder))
            {
                Directory.Delete(this.folder, true);
            }
        }

        [Fact]
        public void FailingMirrorIsLeftForTheNextOneAndTheDownloadIsMeasured()
        {
            var log = new RecordingDownloadLog();
            DownloadOperationStartInfo.DownloadLog = log;
            var sha1 = string.Concat(SHA1.Create().ComputeHash(this.content).Select(b => b.ToString("x2")));
            var mirrors = new List<IDownloadMirrorInfo>
            {
                new DownloadMirrorInfo(this.server.BaseAddress + "fail/product.msi", null, sha1, 11),
                new DownloadMirrorInfo(this.server.BaseAddress + "ok/product.msi", new Cookie("ticket", "t-12"), sha1, 12)
            };
            var path = Path.Combine(this.folder, "product.msi");
            var download = new MeasuredDownloadOperationStartInfo("Product", mirrors, path, this.content.Length, error => false, 42);

            var sequence = Sequences.Queue(new OperationManager(), download);
            var initial = (DownloadOperationProgress)sequence.OperationCookies[0].OperationProgress;
            sequence.StartSequence();
            Sequences.WaitForEnd(sequence);

            var cookie = sequence.OperationCookies[0];
            Assert.Equal(OperationState.Completed, cookie.OperationState);
            Assert.Equal(this.content, File.ReadAllBytes(path));
            Assert.Equal(this.content.Length, initial.TotalBytesToReceive);
            var progress = (DownloadOperationProgress)cookie.OperationProgress;
            Assert.Equal(new long[] { 100, this.content.Length, this.content.Length }, new long[] { progress.ProgressPercentage, progress.BytesReceived, progress.TotalBytesToReceive });
            Assert.True(mirrors[0].GetHasBadConnection());
            Assert.False(mirrors[1].GetHasBadConnection());
            Assert.Equal(new[] { "/fail/product.msi", "/ok/product.msi ticket=t-12" }, this.server.Requests);
            Assert.Equal(new[] { "start 42 client 11", "start 42 client 12", "end 2 42 client 12" }, log.Entries);
        }

        [Fact]
        public void WrongSha1AsksToRetryAndFailsWithTheMismatch()
        {
            var questions = new List<string>();
            var mirrors = new List<IDownloadMirrorInfo> { new DownloadMirrorInfo(this.server.BaseAddress + "ok/tool.exe", null, new string('0', 40), 0) };
            var download = new DownloadOperationStartInfo("Tool", mirrors, Path.Combine(this.folder, "tool.exe"), this.content.Length, error =>
            {
                questions.Add(error);
                return questions.Count == 1;
            });

            var cookie = Sequences.Run(new OperationManager(), download).OperationCookies[0];

            Assert.Equal(OperationState.Failed, cookie.OperationState);
            var exception = Assert.IsType<DownloadOperationException>(cookie.ErrorDetails.Exception);
            Assert.Contains("SHA1", exception.Message);
            Assert.Equal(new[] { exception.Message, exception.Message }, questions);
            Assert.Equal(2, this.server.Requests.Count);
            Assert.False(mirrors[0].GetHasBadConnection());
        }

        /// <summary>
        /// Keeps what the measured download reports.
        /// </summary>
        private class RecordingDownloadLog : IDownloadLog
        {
            public List<string> Entries { get; } = new List<string>();

            public int LogFileDownloadStart(int productFileId, int clientId)
            {
                this.Entries.Add(string.Format("start {0} client {1}", productFileId, clientId));
                return this.Entries.Count;
            }

            public void LogFileDownloadEnd(int downloadId, int productFileId, int clientId)
            {
                this.Entries.Add(string.Format("end {0} {1} client {2}", downloadId, productFileId, clientId));
            }

            public void LogFileDownloadStart(DownloadOptionFile file)
            {
                this.Entries.Add("start " + file.Name);
            }

            public void LogFileDownloadEnd(DownloadOptionFile file, string status, int elapsedSeconds)
            {
                this.Entries.Add("end " + file.Name + " " + status);
            }
        }
    }
}
