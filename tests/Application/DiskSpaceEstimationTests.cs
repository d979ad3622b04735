using System;
using Telerik.CommonInstaller.Application;
using Telerik.CommonInstaller.Application.Actions;
using Telerik.CommonInstaller.Application.DataModel.Fields;
using Telerik.CommonInstaller.Application.Estimation;
using Telerik.CommonInstaller.Application.Estimation.DiskCost;
using Telerik.CommonInstaller.Application.Helpers;
using Telerik.CommonInstaller.DataModels;
using Telerik.CommonInstaller.DataModels.Installation;
using Xunit;

namespace Telerik.CommonInstaller.Tests.Application
{
    /// <summary>
    /// The disk space the chosen actions need, joined as the installer registers the estimation
    /// types: the packages each action works on, counted once however many actions share them.
    /// </summary>
    [Collection("Install engine")]
    public class DiskSpaceEstimationTests : IDisposable
    {
        /// <summary>
        /// 1024 * 1024 = 1,048,576 bytes. The download sizes below are whole multiples of it, and
        /// the download estimate is expected as 160 for 160 of them.
        /// </summary>
        private const long MegaByte = 1024 * 1024;

        private readonly TestCatalogue catalogue = new TestCatalogue();

        public void Dispose()
        {
            this.catalogue.Dispose();
        }

        [Fact]
        public void TotalsCountEachPackageOnceAndLeaveTheUninstalledOnesOut()
        {
            var runtime = TestCatalogue.Msi("runtime");
            runtime.RequiredSpaceEstimate = 70;
            var runtimePackage = TestCatalogue.Package(runtime, 50 * MegaByte);
            var ui = TestCatalogue.Msi("ui", inputFields: new InstallLocationFieldInfo { Id = "location", TargetProperty = "INSTALLDIR" });
            ui.RequiredSpaceEstimate = 300;
            ui.Prerequisites.Add(TestCatalogue.Prerequisite(runtimePackage));
            var tools = TestCatalogue.Msi("tools");
            tools.RequiredSpaceEstimate = 20;
            tools.Prerequisites.Add(TestCatalogue.Prerequisite(runtimePackage));
            var old = TestCatalogue.Msi("old");
            old.RequiredSpaceEstimate = 1000;
            this.catalogue.Install(old);
            var actions = new InstallActionBase[]
            {
                new InstallAction(TestCatalogue.Product("UI", DateTime.Today, PackagePolicy.Latest, TestCatalogue.Package(ui, 100 * MegaByte))),
                new InstallAction(TestCatalogue.Product("TOOLS", DateTime.Today, PackagePolicy.Latest, TestCatalogue.Package(tools, 10 * MegaByte))),
                new UninstallAction(TestCatalogue.Product("OLD", DateTime.Today, PackagePolicy.Latest, TestCatalogue.Package(old, 500 * MegaByte)))
            };
            var filtrator = new InstallPackageFiltrator(FieldRepository.Instance, new PrerequisitesHelper(), new InstallationStateDetector());
            var estimation = new DiskSpaceEstimationHelper(FieldRepository.Instance, new PackageRetriever(filtrator));

            // 160 = ui 100 + tools 10 + runtime 50, with old's 500 absent.
            Assert.Equal(160, estimation.GetDownloadSpaceEstimate(actions));
            // 390 = ui 300 + tools 20 + runtime 70, with old's 1000 absent.
            Assert.Equal(390, estimation.GetInstallSpaceEstimate(actions, false));
            // 550 is 390 plus the 160 of the download estimate.
            Assert.Equal(550, estimation.GetInstallSpaceEstimate(actions, true));
            // 710 is 550 plus 160 again.
            Assert.Equal(710, estimation.GetTotalDiskSpaceEstimate(actions));
        }
    }
}
