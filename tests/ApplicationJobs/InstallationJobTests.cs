/*
 * Installs and changes products through InstallationService against the JobsCatalogue server. The
 * constructor signs in the catalogue's activated user and loads the collection before each test.
 * Run subscribes to InstallationFinished, starts the actions and waits up to 60 seconds for the
 * summary. After each install the tests check finish states, progress, installed states, the files
 * the post-install step writes and the records the server has kept. The second test cancels from a
 * progress handler partway through.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Telerik.CommonInstaller.Application.Actions;
using Telerik.CommonInstaller.Application.DataModel;
using Telerik.CommonInstaller.Application.DataModel.Fields;
using Telerik.CommonInstaller.Application.Helpers;
using Telerik.CommonInstaller.Application.Services;
using Telerik.CommonInstaller.DataModels.Detection;
using Telerik.CommonInstaller.Detection;
using Telerik.CommonInstaller.Tests.DataAccess;
using Xunit;

namespace Telerik.CommonInstaller.Tests.ApplicationJobs
{
    /// <summary>
    /// Downloading and installing the chosen products through InstallationService, as the
    /// installation page starts it after the user has signed in.
    /// </summary>
    [Collection(ServiceStubCollection.Name)]
    public class InstallationJobTests : IClassFixture<JobsCatalogue>
    {
        private readonly ProductCollection collection;

        public InstallationJobTests(ServiceStubFixture services, JobsCatalogue catalogue)
        {
            catalogue.Use(services);
            // Signing in makes later calls run as the activated user. Its email reappears in the
            // runtime starter's arguments.
            AuthenticationService.Instance.Login(JobsCatalogue.UserEmail, JobsCatalogue.UserPassword, false, false);
            // The collection is loaded after Use has emptied the installed table, so every product
            // starts out not installed.
            this.collection = ProductService.Instance.GetProductCollection(JobsCatalogue.CollectionCode);
        }

        [Fact]
        public void TwoProductsDownloadInstallRunTheirPostInstallActionAndOneChangesItsFeatures()
        {
            var core = JobsCatalogue.Product(this.collection, "CORE");
            var legacy = JobsCatalogue.Product(this.collection, "LEGACY");
            // LEGACY has one package with one prerequisite, Runtime, and this is Runtime's
            // installer.
            var runtime = legacy.InstallInfo.InstallPackages.Single().Installer.Prerequisites.Single().InstallPackage.Installer;
            // Runtime's post-install step starts bin/start.sh under this location, so the location
            // has to point at RuntimeFolder, where WriteRuntimeStarter puts the script.
            FieldRepository.Instance.GetInstallFields(runtime).OfType<InstallLocationField>().Single().InstallLocation = JobsCatalogue.RuntimeFolder;
            WriteRuntimeStarter();
            // Access is verified for both selections before the install starts. The server records
            // this, as checked below with two selections.
            AccessVerificationService.Instance.VerifySelectedProductsAccess(new[] { core, legacy }.Select(p => ProductSelectionFactory.CreateForWebInstaller(p.Id, p.Code, p.ReleaseId, p.IsCheckedByDefault, p.SelectionType, ProductStatusAction.Install)));

            var service = new InstallationService();
            InstallationSummary summary = Run(service, new InstallAction(core), new InstallAction(legacy));

            // One action is reported per product, in the order the actions were given.
            Assert.Equal(new[] { FinishState.Success, FinishState.Success }, summary.ActionSummaries.Select(s => s.FinishState).ToArray());
            Assert.Equal(new[] { 100.0, 100.0 }, new[] { service.ProgressTracker.DownloadProgress, service.ProgressTracker.InstallationProgress });
            // Samples is not preselected, so the first install leaves CORE partly installed, while
            // LEGACY has its only feature.
            Assert.Equal(new[] { ProductInstallationState.PartiallyInstalled, ProductInstallationState.FullyInstalled }, new[] { core.ProductInstallationState, legacy.ProductInstallationState });
            // The prerequisite Runtime is installed along with LEGACY.
            Assert.Equal(InstallationState.Installed, State(runtime.DetectionInfo));
            // The started process may write its file after the installation has finished, so the
            // test polls for it.
            JobsCatalogue.WaitUntil(() => File.Exists(Path.Combine(JobsCatalogue.RuntimeFolder, "started.txt")));
            // The RuntimeStart field's format "--user {0}" is filled with the signed-in user's
            // email.
            Assert.Equal("--user " + JobsCatalogue.UserEmail, File.ReadAllText(Path.Combine(JobsCatalogue.RuntimeFolder, "started.txt")).Trim());
            // Superset allows download records beyond the two catalogue files.
            Assert.Superset(new HashSet<string> { "Core.msi", "Legacy.msi" }, new HashSet<string>(JobsCatalogue.Records("FileDownload").Select(r => (string)r["Name"])));
            Assert.Contains(JobsCatalogue.Records("GetInstallerReleasesByProductVersion"), r => (string)r["ProductCode"] == "LEGACY");
            // 602 is LEGACY's file id: 600 plus its release number, 2.
            Assert.All(new[] { "LogFileDownloadStartFromInstaller", "LogFileDownloadEndFromInstallerV2", "LogInstallationStart" }, kind => Assert.Contains(JobsCatalogue.Records(kind), r => (int)r["ProductFileId"] == 602));
            Assert.Contains(JobsCatalogue.Records("TrackingEvent"), r => (string)r["Type"] == "InstallationStart");
            Assert.Contains(JobsCatalogue.Records("VerifySelectedProductsAccess"), r => r["Selections"].Count() == 2);

            // The Demos global feature is CORE's Samples feature. Selecting it and running a
            // ModifyAction installs only what has changed.
            core.VisibleFeatureSet.VisibleFeatures.Single(f => f.GlobalFeatureId == "Demos").IsSelected = true;
            var changed = Run(new InstallationService(), new ModifyAction(core));

            Assert.Equal(FinishState.Success, changed.ActionSummaries.Single().FinishState);
            Assert.Equal(ProductInstallationState.FullyInstalled, core.ProductInstallationState);
            // Samples is detected by CORE's product code together with the feature's name.
            Assert.Equal(InstallationState.Installed, State(new FeatureDetectionInfo(Guid.Parse("C0000000-0000-4000-8000-000000000001"), "Samples")));
        }

        [Fact]
        public void AnInstallCancelledMidwayEndsCancelled()
        {
            var core = JobsCatalogue.Product(this.collection, "CORE");
            var service = new InstallationService();
            var cancelled = 0;
            service.ProgressTracker.CurrentInstallationProgressChanged += (sender, e) =>
            {
                // Progress events can arrive more than once, so Interlocked.Exchange lets only the
                // first event after progress has started cancel. Waiting for progress above 0
                // makes the cancel land after the install has begun.
                if (service.ProgressTracker.CurrentInstallationProgress > 0 && Interlocked.Exchange(ref cancelled, 1) == 0)
                {
                    service.CancelAllActions();
                }
            };

            var summary = Run(service, new InstallAction(core));

            Assert.Equal(FinishState.Cancelled, summary.GetOverallFinishState());
            // A cancelled install leaves CORE not installed.
            Assert.Equal(ProductInstallationState.NotInstalled, core.ProductInstallationState);
        }

        private static InstallationSummary Run(InstallationService service, params InstallActionBase[] actions)
        {
            // The handler is attached before StartActions, so a quick finish still sets the event.
            var finished = new ManualResetEventSlim();
            service.InstallationFinished += (sender, e) => finished.Set();
            service.StartActions(actions);
            // The wait is 60000 ms. On timeout the test fails instead of reading a summary that is
            // not complete.
            Assert.True(finished.Wait(60000), "The installation did not finish.");
            return service.InstallationSummary;
        }

        private static InstallationState State(DetectionInfoBase detection)
        {
            return new InstallationDetectorHelper().GetInstallationState(detection);
        }

        /// <summary>
        /// The program that the Runtime prerequisite starts after its install: it writes its
        /// arguments beside its folder.
        /// </summary>
        private static void WriteRuntimeStarter()
        {
            // Creates RuntimeFolder/bin if needed and returns the full script path inside it.
            var starter = Path.Combine(Directory.CreateDirectory(Path.Combine(JobsCatalogue.RuntimeFolder, "bin")).FullName, "start.sh");
            // A /bin/sh script that writes all its arguments to started.txt in the folder above
            // bin, which is RuntimeFolder.
            File.WriteAllText(starter, "#!/bin/sh\necho \"$@\" > \"$(dirname \"$0\")/../started.txt\"\n");
            // The script must be executable before the post-install step starts it, so the test
            // waits for chmod to exit.
            Process.Start("chmod", "+x \"" + starter + "\"").WaitForExit();
        }
    }
}
