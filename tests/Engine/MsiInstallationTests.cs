using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Telerik.CommonInstaller.DataModels;
using Telerik.CommonInstaller.DataModels.Detection;
using Telerik.CommonInstaller.Detection;
using Telerik.CommonInstaller.Operations.Download;
using Telerik.CommonInstaller.Operations.Installation.Msi;
using Telerik.CommonInstaller.Operations.MeasuredOperations;
using Telerik.CommonInstaller.SystemWrappers.Helpers;
using Telerik.OperationFramework;
using Telerik.OperationFramework.Interfaces;
using Telerik.OperationFramework.Operation;
using Xunit;

namespace Telerik.CommonInstaller.Tests.Engine
{
    /// <summary>
    /// MSI packages installed, repaired and removed through MsiInstallationOperation and MsiOperator
    /// over the Windows Installer stand-in, in the sequences ProductInstaller builds.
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
        public void DownloadedPackageInstallsWithProgressThenRepairsAndUninstalls()
        {
            var package = File.ReadAllBytes(this.table.WritePackage(this.name + ".source", this.productCode, Guid.NewGuid(), "1.0.0"));
            var marks = new List<string>();
            var progress = new List<DeterminateOperationProgress>();
            using (var server = new TestFileServer(package))
            {
                var install = Sequences.Queue(this.manager, this.Download(server, package), new MeasuredMsiInstallationOperationStartInfo(
                    new MsiInstallationOperationStartInfo("Installing " + this.name, this.PackagePath, string.Empty, Sequences.AnswerOk), new Measurement(marks)));
                install.OperationCookies[1].OperationProgressChanged += (sender, e) => progress.Add((DeterminateOperationProgress)((IOperationStateCookie)sender).OperationProgress);
                install.StartSequence();
                Sequences.WaitForEnd(install);

                Assert.All(install.OperationCookies, c => Assert.Equal(OperationState.Completed, c.OperationState));
                Assert.Equal(InstallationState.Installed, this.ProductState());
                Assert.Equal(new[] { "start", "end" }, marks);
                Assert.Equal(progress.Select(p => p.ProgressPercentage).OrderBy(p => p), progress.Select(p => p.ProgressPercentage));
                Assert.Equal(100, progress.Last().ProgressPercentage);
                Assert.Contains(progress, p => p.ProgressMessage == "Copying new files");
                Assert.Equal("Registering product", progress.Last().ProgressMessage);
                Assert.Equal(new[] { "/fail/", "/ok/" }.Select(route => route + this.name + ".msi bytes=0-6291455"), server.Requests);

                var repair = Sequences.Run(this.manager, this.Download(server, package), new MeasuredMsiRepairInstallationOperationStartInfo(
                    new MsiRepairInstallationOperationStartInfo("Repairing " + this.name, this.PackagePath, string.Empty, Sequences.AnswerOk), new Measurement(marks)));
                Assert.All(repair.OperationCookies, c => Assert.Equal(OperationState.Completed, c.OperationState));
                Assert.Equal(InstallationState.Installed, this.ProductState());
            }

            var uninstall = Sequences.Run(this.manager, new MsiUninstallationOperationStartInfo("Uninstalling " + this.name, this.productCode, null, Sequences.AnswerOk));
            Assert.Equal(OperationState.Completed, uninstall.OperationCookies[0].OperationState);
            Assert.Equal(InstallationState.NotInstalled, this.ProductState());
        }

        [Fact]
        public void CancelWhileInstallingStopsTheInstallAndTheRestOfTheSequence()
        {
            var feedbackSent = false;
            var path = this.table.WritePackage(this.name + ".msi", this.productCode, Guid.NewGuid(), "1.0.0");
            var sequence = Sequences.Queue(
                this.manager,
                new MsiInstallationOperationStartInfo("Installing " + this.name, path, string.Empty, Sequences.AnswerOk),
                new ActionOperationStartInfo("Sending feedback about " + this.name, () => feedbackSent = true, 1) { IgnoreErrors = true });
            sequence.OperationCookies[0].OperationProgressChanged += (sender, e) => sequence.CancelSequence();

            sequence.StartSequence();
            Sequences.WaitForEnd(sequence);

            Assert.All(sequence.OperationCookies, c => Assert.Equal(OperationState.Cancelled, c.OperationState));
            Assert.Equal(InstallationState.NotInstalled, this.ProductState());
            Assert.False(feedbackSent);
        }

        private string PackagePath
        {
            get { return Path.Combine(this.table.Folder, "downloads", this.name + ".msi"); }
        }

        /// <summary>
        /// The new-downloads path: the CDN's secure address fails, its plain one serves the file.
        /// </summary>
        private ByteRangeDownloadOperationStartInfo Download(TestFileServer server, byte[] package)
        {
            var mirror = new CdnMirror(server.BaseAddress + "fail/" + this.name + ".msi", server.BaseAddress + "ok/" + this.name + ".msi");
            var file = new DownloadOptionFile { Name = this.name + ".msi", Hash = string.Concat(SHA1.Create().ComputeHash(package).Select(b => b.ToString("x2"))) };
            return new ByteRangeDownloadOperationStartInfo(this.name, mirror, this.PackagePath, package.Length, file, error => false);
        }

        private InstallationState ProductState()
        {
            return this.detector.GetInstallationState(new ProductCodeDetectionInfo { ProductCode = this.productCode });
        }

        private class CdnMirror : DownloadMirrorInfo, ICdnMirrorInfo
        {
            public CdnMirror(string address, string unsecureAddress)
                : base(address)
            {
                this.UnsecureAddress = unsecureAddress;
            }

            public string UnsecureAddress { get; private set; }
        }

        private class Measurement : IOperationMeasurement
        {
            private readonly List<string> marks;

            public Measurement(List<string> marks)
            {
                this.marks = marks;
            }

            public void MarkStart()
            {
                this.marks.Add("start");
            }

            public void MarkEnd()
            {
                this.marks.Add("end");
            }
        }
    }
}
