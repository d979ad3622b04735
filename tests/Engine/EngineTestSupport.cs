using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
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
}
