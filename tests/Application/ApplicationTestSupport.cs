using System;
using System.Collections.Generic;
using Microsoft.Win32;
using Telerik.CommonInstaller.Application.DataModel;
using Telerik.CommonInstaller.DataModels;
using Telerik.CommonInstaller.DataModels.Detection;
using Telerik.CommonInstaller.DataModels.Installation;
using Telerik.CommonInstaller.DataModels.Installation.Features;
using Telerik.CommonInstaller.DataModels.Interfaces;
using LicenseType = Telerik.CommonInstaller.Application.DataModel.LicenseType;

namespace Telerik.CommonInstaller.Tests.Application
{
    /// <summary>
    /// Builds catalogue entries the way the product service does: MSI installers, their packages
    /// and product versions. Detection reads the Windows Installer stand-in's table and a registry
    /// key of the test's own, both removed on Dispose.
    /// </summary>
    internal sealed class TestCatalogue : IDisposable
    {
        private readonly Engine.TempInstallerTable table = new Engine.TempInstallerTable();
        private readonly string registryKey = @"Software\ApplicationTests\" + Guid.NewGuid().ToString("N");

        public TestCatalogue()
        {
            Registry.CurrentUser.CreateSubKey(this.registryKey).Close();
        }

        /// <summary>
        /// Detected as installed: the test's registry key exists.
        /// </summary>
        public DetectionInfoBase Present
        {
            get { return this.RegistryCheck(this.registryKey, "present"); }
        }

        /// <summary>
        /// Detected as not installed: a key under the test's key that does not exist.
        /// </summary>
        public DetectionInfoBase Missing
        {
            get { return this.RegistryCheck(this.registryKey + @"\missing", "missing"); }
        }

        public static MsiInstallerInfo Msi(string name, string version = "1.0.0", Guid? upgradeCode = null, params InputFieldInfo[] inputFields)
        {
            return new MsiInstallerInfo
            {
                Name = name,
                ProductCode = Guid.NewGuid(),
                UpgradeCode = upgradeCode ?? Guid.NewGuid(),
                VersionString = version,
                UpgradeStrategyString = UpgradeStrategy.SingleVersionInstalled.ToString(),
                Prerequisites = new List<IPrerequisiteInfo>(),
                InputFields = inputFields
            };
        }

        public static IInstallPackage Package(IInstallerInfo installer, long downloadBytes = 0)
        {
            var source = new DownloadSourceInfo { TargetFileName = installer.Name + ".msi", RequiredSpaceInBytes = downloadBytes, Kind = new UriDownloadSourceKind { Uri = "http://127.0.0.1/" + installer.Name } };
            return new BasicInstallPackage(installer, source);
        }

        public static IPrerequisiteInfo Prerequisite(IInstallPackage package, DetectionInfoBase condition = null, bool critical = true)
        {
            return new PrerequisiteInfo { InstallPackage = package, PrerequisiteCondition = condition, Critical = critical };
        }

        /// <summary>
        /// A feature set with the features Core and Docs; Docs is not preselected, Core only when
        /// asked.
        /// </summary>
        public static FeatureSetFieldInfo Features(bool preselectCore)
        {
            var core = new FeatureInfo { Id = "Core", ShouldPreselectString = preselectCore ? null : "false" };
            var docs = new FeatureInfo { Id = "Docs", ShouldPreselectString = "false" };
            return new FeatureSetFieldInfo { Id = "features", FeatureSetInfo = new FeatureSetInfo { FeatureInfos = new List<FeatureInfo> { core, docs } } };
        }

        public static ProductVersion Product(string code, DateTime launchDate, PackagePolicy packagePolicy, params IInstallPackage[] packages)
        {
            var details = new ProductDetails(code, code, new Dictionary<string, string> { { "ProductGroup", "TESTS" } });
            return new ProductVersion(1, details, true, ProductType.Product, Guid.NewGuid(), launchDate.Year + ".1", DevelopmentStage.Stable, launchDate, LicenseType.Trial, new ProductInstallInfo(packages), packagePolicy);
        }

        /// <summary>
        /// Installs the installer's product into the stand-in's table, with the given features.
        /// </summary>
        public void Install(MsiInstallerInfo installer, string features = "Core")
        {
            var package = this.table.WritePackage(installer.Name + installer.ProductCode.ToString("N") + ".msi", installer.ProductCode, installer.UpgradeCode, installer.VersionString);
            Microsoft.Deployment.WindowsInstaller.Installer.InstallProduct(package, "ADDLOCAL=" + features);
        }

        public void Dispose()
        {
            Registry.CurrentUser.DeleteSubKeyTree(this.registryKey);
            this.table.Dispose();
        }

        private DetectionInfoBase RegistryCheck(string key, string name)
        {
            return new RegistryDetectionInfo { Id = name, Name = name, RegistryType = RegistryType.CurrentUser, RegistryPlatform = RegistryPlatform.X64, RegistryKey = key };
        }
    }
}
