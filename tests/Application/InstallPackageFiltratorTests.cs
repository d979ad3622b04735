using System;
using System.Linq;
using Telerik.CommonInstaller.Application;
using Telerik.CommonInstaller.Application.DataModel.Features;
using Telerik.CommonInstaller.Application.DataModel.Fields;
using Telerik.CommonInstaller.Application.Helpers;
using Telerik.CommonInstaller.DataModels;
using Xunit;

namespace Telerik.CommonInstaller.Tests.Application
{
    /// <summary>
    /// The packages an install, a change and a removal work on, chosen by the filtrator as the
    /// product installer joins it: the field repository's arbiter fields, the prerequisites helper
    /// and the installation state detector over the Windows Installer stand-in.
    /// </summary>
    [Collection("Install engine")]
    public class InstallPackageFiltratorTests : IDisposable
    {
        private readonly TestCatalogue catalogue = new TestCatalogue();
        /// <summary>
        /// Made per test instance from the same three parts the disk space test joins.
        /// </summary>
        private readonly InstallPackageFiltrator filtrator = new InstallPackageFiltrator(FieldRepository.Instance, new PrerequisitesHelper(), new InstallationStateDetector());

        public void Dispose()
        {
            this.catalogue.Dispose();
        }

        [Fact]
        public void InstallTakesTheMissingPrerequisitesThenThePackagesNotInstalledBlockedOrDeselected()
        {
            var installed = TestCatalogue.Msi("installed");
            this.catalogue.Install(installed);
            var runtime = TestCatalogue.Package(TestCatalogue.Msi("runtime"));
            var main = TestCatalogue.Msi("main");
            main.Prerequisites.Add(TestCatalogue.Prerequisite(runtime));
            // Features(false) leaves both Core and Docs unpreselected.
            var deselected = TestCatalogue.Msi("deselected", inputFields: TestCatalogue.Features(false));
            var blocked = TestCatalogue.Msi("blocked");
            // Present checks the key the TestCatalogue created in its constructor, so this
            // condition detects as met.
            blocked.BlockingCondition = this.catalogue.Present;
            var mainPackage = TestCatalogue.Package(main);
            var product = TestCatalogue.Product("P", DateTime.Today, PackagePolicy.Latest,
                TestCatalogue.Package(installed), mainPackage, TestCatalogue.Package(deselected), TestCatalogue.Package(blocked));

            Assert.Equal(new[] { runtime, mainPackage }, this.filtrator.GetProductPackagesToBeInstalled(product));
            // With the second argument false, runtime drops out of the expected list.
            Assert.Equal(new[] { mainPackage }, this.filtrator.GetProductPackagesToBeInstalled(product, false));
        }

        [Fact]
        public void ChangeTakesTheInstalledPackagesWithChangedFeaturesAndTheNewOnesAndRemovesTheFullyDeselected()
        {
            var changed = TestCatalogue.Msi("changed", inputFields: TestCatalogue.Features(true));
            var unchanged = TestCatalogue.Msi("unchanged", inputFields: TestCatalogue.Features(true));
            var removed = TestCatalogue.Msi("removed", inputFields: TestCatalogue.Features(true));
            var added = TestCatalogue.Msi("added", inputFields: TestCatalogue.Features(true));
            // Install writes ADDLOCAL=Core by default, so these three are installed with Core
            // only, the same as Features(true) preselects.
            this.catalogue.Install(changed);
            this.catalogue.Install(unchanged);
            this.catalogue.Install(removed);
            // changed now selects Core and Docs, while its installed state has Core only.
            Feature(changed, "Docs").IsSelected = true;
            // removed is left with no feature selected. unchanged still matches its installed
            // state, and added is not installed.
            Feature(removed, "Core").IsSelected = false;
            var packages = new[] { changed, unchanged, removed, added }.Select(i => TestCatalogue.Package(i)).ToArray();
            var product = TestCatalogue.Product("P", DateTime.Today, PackagePolicy.Latest, packages);

            Assert.Equal(new[] { packages[0], packages[3] }, this.filtrator.GetProductPackagesToBeModified(product, false));
            Assert.Equal(new[] { packages[2] }, this.filtrator.GetProductPackagesToBeRemovedDuringModify(product));
        }

        [Fact]
        public void RepairTakesTheInstalledPackagesThatHaveARepair()
        {
            var repairable = TestCatalogue.Msi("repairable");
            repairable.HasRepair = true;
            var withoutRepair = TestCatalogue.Msi("withoutRepair");
            var notInstalled = TestCatalogue.Msi("notInstalled");
            notInstalled.HasRepair = true;
            this.catalogue.Install(repairable);
            this.catalogue.Install(withoutRepair);
            var packages = new[] { repairable, withoutRepair, notInstalled }.Select(i => TestCatalogue.Package(i)).ToArray();

            // withoutRepair is installed but HasRepair is never set on it. notInstalled has a
            // repair but is not in the table. Only repairable is expected.
            Assert.Equal(new[] { packages[0] }, this.filtrator.GetProductPackagesToBeRepaired(TestCatalogue.Product("P", DateTime.Today, PackagePolicy.Latest, packages)));
        }

        /// <summary>
        /// Single throws unless the installer has exactly one FeatureSetField and that field has
        /// one feature with this id. The tests set IsSelected on what this returns and then expect
        /// the filtrator to see it, so the repository must hand back the same field objects for an
        /// installer each time.
        /// </summary>
        private static Feature Feature(MsiInstallerInfo installer, string id)
        {
            var field = FieldRepository.Instance.GetInstallFields(installer).OfType<FeatureSetField>().Single();
            return field.FeatureSet.FeaturesAsFlatList.Single(f => f.Id == id);
        }
    }
}
