using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Telerik.CommonInstaller.DataModels.Detection;
using Telerik.CommonInstaller.Detection;
using Telerik.CommonInstaller.Operations.Installation.Msi;
using Telerik.CommonInstaller.SystemWrappers.Helpers;
using Telerik.OperationFramework;
using Telerik.OperationFramework.Interfaces;
using Telerik.OperationFramework.Operation;
using Xunit;

namespace Telerik.CommonInstaller.Tests.Engine
{
    /// <summary>
    /// MSI packages installed, repaired and removed through MsiInstallationOperation and MsiOperator
    /// over the Windows Installer stand-in.
    /// </summary>
    [Collection("Install engine")]
    public class MsiInstallationTests : IDisposable
    {
        private readonly TempInstallerTable table = new TempInstallerTable();
        private readonly string name = "product-" + Guid.NewGuid().ToString("N");
        private readonly Guid productCode = Guid.NewGuid();
        private readonly InstallationDetectorHelper detector = new InstallationDetectorHelper();
        private readonly OperationManager manager = new OperationManager();

        public void Dispose()
        {
            var logDirectory = new DirectoryLocator().GetLogDirectory();
            var logs = Directory.Exists(logDirectory) ? Directory.GetFiles(logDirectory, "msi_log_*.log") : new string[0];
            foreach (var log in logs.Where(l => l.Contains(this.name) || l.Contains(this.productCode.ToString())))
            {
                File.Delete(log);
            }

            this.table.Dispose();
        }

        [Fact]
        public void PackageInstallsWithProgressThenRepairsAndUninstalls()
        {
            var path = this.table.WritePackage(this.name + ".msi", this.productCode, Guid.NewGuid(), "1.0.0");
            var progress = new List<DeterminateOperationProgress>();
            var install = Sequences.Queue(this.manager, new MsiInstallationOperationStartInfo("Installing " + this.name, path, string.Empty, Sequences.AnswerOk));
            install.OperationCookies[0].OperationProgressChanged += (sender, e) => progress.Add((DeterminateOperationProgress)((IOperationStateCookie)sender).OperationProgress);
            install.StartSequence();
            Sequences.WaitForEnd(install);
            var seen = progress.ToArray();

            Assert.Equal(OperationState.Completed, install.OperationCookies[0].OperationState);
            Assert.Equal(InstallationState.Installed, this.ProductState());
            Assert.Equal(seen.Select(p => p.ProgressPercentage).OrderBy(p => p), seen.Select(p => p.ProgressPercentage));
            Assert.Equal(100, seen.Last().ProgressPercentage);
            Assert.Contains(seen, p => p.ProgressMessage == "Copying new files");
            Assert.Equal("Registering product", seen.Last().ProgressMessage);

            var repair = Sequences.Run(this.manager, new MsiRepairInstallationOperationStartInfo("Repairing " + this.name, path, string.Empty, Sequences.AnswerOk));
            Assert.Equal(OperationState.Completed, repair.OperationCookies[0].OperationState);
            Assert.Equal(InstallationState.Installed, this.ProductState());

            var uninstall = Sequences.Run(this.manager, new MsiUninstallationOperationStartInfo("Uninstalling " + this.name, this.productCode, null, Sequences.AnswerOk));
            Assert.Equal(OperationState.Completed, uninstall.OperationCookies[0].OperationState);
            Assert.Equal(InstallationState.NotInstalled, this.ProductState());
        }

        private InstallationState ProductState()
        {
            return this.detector.GetInstallationState(new ProductCodeDetectionInfo { ProductCode = this.productCode });
        }
    }
}
