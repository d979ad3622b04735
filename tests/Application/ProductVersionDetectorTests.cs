/*
 * Decides which product version is installed from the installed table. The catalogue holds 1.0.0
 * and 2.0.0, both sharing one upgrade code, so releases not in the catalogue are still linked by
 * that code. Each test installs releases into the table first and only then builds a detector
 * through CreateDetector. CreateDetector joins the catalogue versions, an installed-version
 * detector and a related-installations detector.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Telerik.CommonInstaller.Application.DataModel;
using Telerik.CommonInstaller.Application.DataModel.ProductVersionDetection;
using Telerik.CommonInstaller.Application.Helpers;
using Telerik.CommonInstaller.Application.Helpers.RelatedInstallerDetector;
using Telerik.CommonInstaller.DataModels;
using Xunit;

namespace Telerik.CommonInstaller.Tests.Application
{
    /// <summary>
    /// Which version of a product is installed: a newer one than the catalogue knows wins, then
    /// the latest catalogue version installed, then an older or the same release found by its
    /// upgrade code. Read from the Windows Installer stand-in's table.
    /// </summary>
    [Collection("Install engine")]
    public class ProductVersionDetectorTests : IDisposable
    {
        private readonly TestCatalogue catalogue = new TestCatalogue();
        /// <summary>
        /// A new upgrade code per test instance, shared by every release the tests install, so only
        /// these releases count as related.
        /// </summary>
        private readonly Guid upgradeCode = Guid.NewGuid();
        private readonly MsiInstallerInfo first;
        private readonly MsiInstallerInfo second;
        private readonly ProductVersion firstVersion;
        private readonly ProductVersion secondVersion;

        public ProductVersionDetectorTests()
        {
            // Both catalogue releases share a name and upgrade code and differ only in version.
            this.first = TestCatalogue.Msi("product", "1.0.0", this.upgradeCode);
            this.second = TestCatalogue.Msi("product", "2.0.0", this.upgradeCode);
            this.firstVersion = TestCatalogue.Product("P", new DateTime(2023, 1, 1), PackagePolicy.Latest, TestCatalogue.Package(this.first));
            this.secondVersion = TestCatalogue.Product("P", new DateTime(2024, 1, 1), PackagePolicy.Latest, TestCatalogue.Package(this.second));
        }

        public void Dispose()
        {
            this.catalogue.Dispose();
        }

        [Fact]
        public void TheLatestCatalogueVersionInstalledIsChosen()
        {
            this.catalogue.Install(this.first);
            this.catalogue.Install(this.second);

            var detector = this.CreateDetector();

            // With both catalogue releases installed, the detector returns the very ProductVersion
            // object of 2.0.0, not a copy.
            Assert.Same(this.secondVersion, detector.GetLatestInstalledProductVersion());
            // Both catalogue versions are in the table, so multiple versions count as installed.
            Assert.True(detector.CheckMultipleVersionsInstalled());
        }

        [Fact]
        public void ANewerReleaseThanTheCatalogueKnowsWins()
        {
            this.catalogue.Install(this.second);
            // 3.0.0 is not in the catalogue but shares the upgrade code. It wins over the
            // installed 2.0.0 and comes back as an undetermined version.
            this.catalogue.Install(TestCatalogue.Msi("product", "3.0.0", this.upgradeCode));

            var installed = Assert.IsAssignableFrom<IUndeterminedProductVersion>(this.CreateDetector().GetLatestInstalledProductVersion());

            Assert.Equal(InstallerRelation.NewerVersion, installed.Relation);
        }

        [Fact]
        public void AnOlderReleaseIsFoundByItsUpgradeCodeAndNothingInstalledGivesNull()
        {
            // With an empty table there is no installed version, and the result is null.
            Assert.Null(this.CreateDetector().GetLatestInstalledProductVersion());

            this.catalogue.Install(TestCatalogue.Msi("product", "0.5.0", this.upgradeCode));
            // A new detector is created after the install, so the check reads the table as it now
            // stands.
            var detector = this.CreateDetector();
            var installed = Assert.IsAssignableFrom<IUndeterminedProductVersion>(detector.GetLatestInstalledProductVersion());

            Assert.Equal(InstallerRelation.PreviousVersion, installed.Relation);
            // Only one release is installed, so there are not multiple versions.
            Assert.False(detector.CheckMultipleVersionsInstalled());
        }

        /// <summary>
        /// Joined the way the control panel joins it: the catalogue versions of the product and the
        /// latest one's install info. The installed-version detector's constructor is internal.
        /// </summary>
        private ProductVersionDetector CreateDetector()
        {
            var versions = new List<ProductVersion> { this.firstVersion, this.secondVersion };
            // The installed-version detector has no public constructor, so it is created by
            // reflection with the non-public binding flags, passing the version list as its only
            // argument.
            var installedDetector = (InstalledProductDetector)Activator.CreateInstance(typeof(InstalledProductDetector), BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { versions }, null);
            // The detector gets the latest catalogue version's install info, the 2.0.0 one.
            return new ProductVersionDetector(this.secondVersion.InstallInfo, installedDetector, new RelatedInstallationsDetector());
        }
    }
}
