/*
 * The constructor installs a generated MSI and writes a registry value under the current user.
 * Each test then asks InstallationDetectorHelper for the state of detections built around these
 * and compares each answer to an expected state. xUnit builds a new instance for each test, so
 * each test gets its own product code, upgrade code and registry key. Dispose removes the key and
 * disposes the installer table.
 */
using System;
using System.Collections.Generic;
using Microsoft.Deployment.WindowsInstaller;
using Microsoft.Win32;
using Telerik.CommonInstaller.DataModels.Detection;
using Telerik.CommonInstaller.Detection;
using Xunit;

namespace Telerik.CommonInstaller.Tests.Engine
{
    /// <summary>
    /// Detection of installed products through InstallationDetectorHelper: Windows Installer
    /// products and features (the stand-in's table), registry values (Mono's registry), file
    /// versions, and lists of these.
    /// </summary>
    [Collection("Install engine")]
    public class DetectionTests : IDisposable
    {
        private readonly TempInstallerTable table = new TempInstallerTable();
        /// <summary>
        /// A fresh key name for each instance keeps tests from seeing each other's values.
        /// DeleteSubKeyTree in Dispose removes the key and everything under it.
        /// </summary>
        private readonly string registryKey = @"Software\EngineTests-" + Guid.NewGuid().ToString("N");
        private readonly InstallationDetectorHelper detector = new InstallationDetectorHelper();
        private readonly Guid productCode = Guid.NewGuid();
        private readonly Guid upgradeCode = Guid.NewGuid();

        public DetectionTests()
        {
            // InstallLogModes.None turns Windows Installer logging off for the installs that
            // follow.
            Installer.EnableLog(InstallLogModes.None, null, false, false);
            // ADDLOCAL=Core puts only the Core feature on the local machine, which is why Docs is
            // expected to be not installed. Version 1.2.3 is what the minimal-version checks
            // compare against.
            Installer.InstallProduct(this.table.WritePackage("product.msi", this.productCode, this.upgradeCode, "1.2.3"), "ADDLOCAL=Core");
            using (var key = Registry.CurrentUser.CreateSubKey(this.registryKey))
            {
                key.SetValue("Version", "2.0");
            }
        }

        public void Dispose()
        {
            Registry.CurrentUser.DeleteSubKeyTree(this.registryKey);
            this.table.Dispose();
        }

        [Fact]
        public void WindowsInstallerProductsAndFeatures()
        {
            // Minimal versions are compared with the installed 1.2.3. 1.2 is below it, so the
            // product counts as installed; 1.3 is above it, so it does not.
            this.AssertStates(new Dictionary<DetectionInfoBase, InstallationState>
            {
                { new ProductCodeDetectionInfo { ProductCode = this.productCode }, InstallationState.Installed },
                { new ProductCodeDetectionInfo { ProductCode = Guid.NewGuid() }, InstallationState.NotInstalled },
                { new MinimalVersionDetectionInfo { UpgradeCode = this.upgradeCode, MinimalVersionString = "1.2" }, InstallationState.Installed },
                { new MinimalVersionDetectionInfo { UpgradeCode = this.upgradeCode, MinimalVersionString = "1.3" }, InstallationState.NotInstalled },
                { new FeatureDetectionInfo(this.productCode, "Core"), InstallationState.Installed },
                { new FeatureDetectionInfo(this.productCode, "Docs"), InstallationState.NotInstalled }
            });

            var related = Assert.Single(this.detector.GetRelatedInstallers(this.upgradeCode));
            Assert.Equal(new object[] { "product", new Version(1, 2, 3), this.productCode }, new object[] { related.Name, related.Version, related.ProductCode });
        }

        [Fact]
        public void RegistryValueIsReadFromTheHiveOfItsType()
        {
            // The key exists only under the current user, so the same check against LocalMachine
            // finds nothing. With no value name and no data, the key existing is expected to be
            // enough.
            this.AssertStates(new Dictionary<DetectionInfoBase, InstallationState>
            {
                { this.RegistryCheck(RegistryType.CurrentUser, "Version", "2.0"), InstallationState.Installed },
                { this.RegistryCheck(RegistryType.CurrentUser, "Version", "3.0"), InstallationState.NotInstalled },
                { this.RegistryCheck(RegistryType.CurrentUser, null, null), InstallationState.Installed },
                { this.RegistryCheck(RegistryType.LocalMachine, "Version", "2.0"), InstallationState.NotInstalled }
            });
        }

        [Fact]
        public void FileMustExistWithTheMinimumVersion()
        {
            // The assembly that defines object is loaded, so its file exists, and its version is
            // expected to be at least 4.0. A 99.0 minimum fails, and appending ".missing" names no
            // file.
            var framework = typeof(object).Assembly.Location;
            this.AssertStates(new Dictionary<DetectionInfoBase, InstallationState>
            {
                { new FileSystemDetectionInfo { FilePath = framework, MinimumVersion = "4.0" }, InstallationState.Installed },
                { new FileSystemDetectionInfo { FilePath = framework, MinimumVersion = "99.0" }, InstallationState.NotInstalled },
                { new FileSystemDetectionInfo { FilePath = framework + ".missing" }, InstallationState.NotInstalled }
            });
        }

        [Fact]
        public void ListsCombineTheirChecks()
        {
            var installed = new ProductCodeDetectionInfo { ProductCode = this.productCode };
            var missing = this.RegistryCheck(RegistryType.CurrentUser, "Version", "3.0");
            // And needs every entry and Or needs any one, so an Or holding only the missing check
            // is not installed. Not inverts its single detection.
            this.AssertStates(new Dictionary<DetectionInfoBase, InstallationState>
            {
                { new AndListDetectionInfo { DetectionList = new DetectionInfoBase[] { installed, this.RegistryCheck(RegistryType.CurrentUser, "Version", "2.0") } }, InstallationState.Installed },
                { new AndListDetectionInfo { DetectionList = new DetectionInfoBase[] { installed, missing } }, InstallationState.NotInstalled },
                { new OrListDetectionInfo { DetectionList = new DetectionInfoBase[] { missing, installed } }, InstallationState.Installed },
                { new OrListDetectionInfo { DetectionList = new DetectionInfoBase[] { missing } }, InstallationState.NotInstalled },
                { new NotDetectionInfo { Detection = installed }, InstallationState.NotInstalled },
                { new NotDetectionInfo { Detection = missing }, InstallationState.Installed }
            });
        }

        private RegistryDetectionInfo RegistryCheck(RegistryType type, string valueName, string valueData)
        {
            // Every registry check reads the X64 view of this instance's own key.
            return new RegistryDetectionInfo { RegistryType = type, RegistryPlatform = RegistryPlatform.X64, RegistryKey = this.registryKey, RegistryValueName = valueName, RegistryValueData = valueData };
        }

        private void AssertStates(Dictionary<DetectionInfoBase, InstallationState> expected)
        {
            // Assert.Equal throws on the first mismatch, so later pairs are not checked once one
            // fails.
            foreach (var pair in expected)
            {
                Assert.Equal(pair.Value, this.detector.GetInstallationState(pair.Key));
            }
        }
    }
}
