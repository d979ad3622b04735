/*
 * Evaluates detection rules from the data model into an InstallationState. GetInstallationState
 * picks the check by the rule's runtime type. Leaf rules are turned into plain arguments for
 * InstallationDetector, while And, Or and Not rules recurse back into GetInstallationState, so
 * nested rule trees are evaluated depth first. OS-version rules are checked here directly against
 * Environment.OSVersion and the platform architecture. One detector instance serves every call.
 */
using System;
using System.Linq;
using Microsoft.Win32;
using Telerik.CommonInstaller.DataModels.Detection;
using System.Collections.Generic;
using Telerik.CommonInstaller.DataModels.Interfaces;
using Telerik.CommonInstaller.Detection.Helpers;
using Telerik.CommonInstaller.MsiWrappers.WindowsInstaller;
using Telerik.CommonInstaller.SystemWrappers.Registry;
using RegistryPlatform = Telerik.CommonInstaller.SystemWrappers.Registry.RegistryPlatform;

namespace Telerik.CommonInstaller.Detection
{
    public class InstallationDetectorHelper
    {
        private InstallationDetector installationDetector;

        public InstallationDetectorHelper() : this(new InstallationDetector())
        { }

        internal InstallationDetectorHelper(InstallationDetector installationDetector)
        {
            this.installationDetector = installationDetector;
        }

        /// <summary>
        /// The type tests run in order and the first match wins; a null or unrecognised rule falls
        /// through to the generic exception at the end.
        /// </summary>
        public virtual InstallationState GetInstallationState(DetectionInfoBase detectionInfo)
        {
            if (detectionInfo is FileSystemDetectionInfo)
            {
                return DetectFile(detectionInfo as FileSystemDetectionInfo);
            }
            else if (detectionInfo is GacDetectionInfo)
            {
                return DetectGacAssembly(detectionInfo as GacDetectionInfo);
            }
            else if (detectionInfo is RegistryDetectionInfo)
            {
                return DetectRegistry(detectionInfo as RegistryDetectionInfo);
            }
            else if (detectionInfo is ProductCodeDetectionInfo)
            {
                return DetectProductCode(detectionInfo as ProductCodeDetectionInfo);
            }
            else if (detectionInfo is MinimalVersionDetectionInfo)
            {
                return DetectMinimalVersion(detectionInfo as MinimalVersionDetectionInfo);
            }
            else if (detectionInfo is FeatureDetectionInfo)
            {
                return DetectWindowsInstallerFeatureApi(detectionInfo as FeatureDetectionInfo);
            }
            else if (detectionInfo is AndListDetectionInfo)
            {
                return DetectMultipleItems(detectionInfo as AndListDetectionInfo);
            }
            else if (detectionInfo is OrListDetectionInfo)
            {
                return DetectMultipleItems(detectionInfo as OrListDetectionInfo);
            }
            else if (detectionInfo is NotDetectionInfo)
            {
                // A Not rule wraps a single inner rule whose result is inverted.
                return GetOppositeInstallationState(((NotDetectionInfo)detectionInfo).Detection);
            }
            else if (detectionInfo is OSVersionDetectionInfo)
            {
                return DetectOSVersion(detectionInfo as OSVersionDetectionInfo);
            }


            throw new Exception("Unknown Detection Info Type!");
        }

        /// <summary>
        /// Returns null when nothing with the rule's upgrade code is installed; only UpgradeCode is
        /// read from the rule.
        /// </summary>
        public Version GetLatestVersionInstalled(MinimalVersionDetectionInfo minimalVersionDetectionInfo)
        {
            return installationDetector.DetectLatestInstalled(minimalVersionDetectionInfo.UpgradeCode);
        }

        /// <summary>
        /// Each related product becomes a DetectedMsiInstallerInfo with its name, version and
        /// product code, plus the upgrade code that was queried.
        /// </summary>
        public IList<IMsiInstallerInfo> GetRelatedInstallers(Guid upgradeCode)
        {
            return this.installationDetector.GetRelatedInstallers(upgradeCode)
                .Select(x => new DetectedMsiInstallerInfo(x.ProductName, x.ProductVersion, x.ProductCode, upgradeCode))
                .ToArray();
        }

        /// <summary>
        /// Every stated constraint must hold, checked in order: version range, service pack,
        /// workstation, then bitness. A null constraint is skipped and the first failure returns
        /// NotInstalled, so the WMI workstation query runs only after the earlier checks pass.
        /// </summary>
        private InstallationState DetectOSVersion(OSVersionDetectionInfo detectionInfo)
        {
            // Only major and minor are compared: OS 6.1.7601 becomes 6.1, so a maximum of 6.1
            // accepts it even though 6.1.7601 itself is greater than 6.1.
            var osVersion = new Version(Environment.OSVersion.Version.Major, Environment.OSVersion.Version.Minor);
            if ((detectionInfo.MinimumVersion != null) && (osVersion < detectionInfo.MinimumVersion))
            {
                return InstallationState.NotInstalled;
            }

            if ((detectionInfo.MaximumVersion != null) && (osVersion > detectionInfo.MaximumVersion))
            {
                return InstallationState.NotInstalled;
            }

            // A system without a recognised service pack reports 0, so any MinimumSP above 0 fails
            // there.
            if ((detectionInfo.MinimumSP != null) && (Environment.OSVersion.GetServicePackVersion() < detectionInfo.MinimumSP))
            {
                return InstallationState.NotInstalled;
            }

            bool isWorkStation;
            // If WMI fails, the machine counts as not a workstation, so a rule requiring
            // WorkStation true fails and one requiring false passes.
            if (!Environment.OSVersion.TryCheckIsWorkStation(out isWorkStation))
            {
                isWorkStation = false;
            }

            if (detectionInfo.WorkStation != null && detectionInfo.WorkStation != isWorkStation)
            {
                return InstallationState.NotInstalled;
            }

            // Is64Bit true demands a 64-bit platform, false demands a non-64-bit one, and null
            // accepts either.
            if (detectionInfo.Is64Bit == true && PlatformArchitectureHelper.Is64Bit == false)
            {
                return InstallationState.NotInstalled;
            }

            if (detectionInfo.Is64Bit == false && PlatformArchitectureHelper.Is64Bit == true)
            {
                return InstallationState.NotInstalled;
            }

            return InstallationState.Installed;
        }

        private InstallationState DetectFile(FileSystemDetectionInfo detectionInfo)
        {
            return installationDetector.DetectFile(detectionInfo.FilePath, detectionInfo.MinimumVersion);
        }

        private InstallationState DetectGacAssembly(GacDetectionInfo detectionInfo)
        {
            // The full name is parsed outside the detector's try block, so a malformed name throws
            // here unwrapped rather than as InstallationDetectorException.
            var assemblyName = new System.Reflection.AssemblyName(detectionInfo.AssemblyFullName);
            return installationDetector.DetectGacAssembly(assemblyName);
        }

        private InstallationState DetectRegistry(RegistryDetectionInfo detectionInfo)
        {
            RegistryRoot registryRoot;
            // MSI and LocalMachine rules both read HKEY_LOCAL_MACHINE; an unmapped type throws
            // InvalidCastException before any registry access.
            switch (detectionInfo.RegistryType)
            {
                case global::Telerik.CommonInstaller.DataModels.Detection.RegistryType.MSI:
                case global::Telerik.CommonInstaller.DataModels.Detection.RegistryType.LocalMachine:
                    registryRoot = RegistryRoot.HKEY_LOCAL_MACHINE;
                    break;
                case global::Telerik.CommonInstaller.DataModels.Detection.RegistryType.CurrentUser:
                    registryRoot = RegistryRoot.HKEY_CURRENT_USER;
                    break;
                default:
                    throw new InvalidCastException(string.Format("Could not cast RegistryType to RegistryRoot. Unknown type '{0}'.", detectionInfo.RegistryType));
            }

            RegistryPlatform registryPlatform;
            // The data model's platform enum is mapped value by value onto the wrapper's enum of
            // the same name; any other value throws.
            switch (detectionInfo.RegistryPlatform)
            {
                case global::Telerik.CommonInstaller.DataModels.Detection.RegistryPlatform.x64:
                    registryPlatform = RegistryPlatform.x64;
                    break;
                case global::Telerik.CommonInstaller.DataModels.Detection.RegistryPlatform.x86:
                    registryPlatform = RegistryPlatform.x86;
                    break;
                default:
                    throw new InvalidCastException(string.Format("Unexpected registry platform type. Unknown type '{0}'.", detectionInfo.RegistryPlatform));
            }
            // With a value name, the value is checked, and it is matched against RegistryValueData
            // when that is non-empty; without one, the key's existence alone decides.
            if (!string.IsNullOrEmpty(detectionInfo.RegistryValueName))
            {
                return installationDetector.DetectRegistryValue(detectionInfo.RegistryKey, detectionInfo.RegistryValueName, detectionInfo.RegistryValueData, registryRoot, registryPlatform);
            }
            else
            {
                return installationDetector.DetectRegistryKey(detectionInfo.RegistryKey, registryRoot, registryPlatform);
            }
        }

        private InstallationState DetectProductCode(ProductCodeDetectionInfo detectionInfo)
        {
            return installationDetector.DetectProduct(detectionInfo.ProductCode);
        }

        private InstallationState DetectMinimalVersion(MinimalVersionDetectionInfo minimalVersionDetectionInfo)
        {
            return installationDetector.DetectMinimalVersion(minimalVersionDetectionInfo.UpgradeCode, minimalVersionDetectionInfo.MinimalVersion);
        }

        private InstallationState DetectWindowsInstallerFeatureApi(FeatureDetectionInfo detectionInfo)
        {
            return installationDetector.DetectProductFeature(detectionInfo.FeatureId, detectionInfo.ProductCode);
        }

        private InstallationState DetectMultipleItems(AndListDetectionInfo detectionInfo)
        {
            // All stops at the first child that is not Installed, so later children aren't
            // evaluated; an empty list counts as Installed.
            var listResult = detectionInfo.DetectionList.All(d => GetInstallationState(d) == InstallationState.Installed);
            if (!listResult)
            {
                return InstallationState.NotInstalled;
            }

            return InstallationState.Installed;
        }

        private InstallationState DetectMultipleItems(OrListDetectionInfo detectionInfo)
        {
            // Any stops at the first Installed child; an empty list gives NotInstalled.
            var listResult = detectionInfo.DetectionList.Any(d => GetInstallationState(d) == InstallationState.Installed);
            if (!listResult)
            {
                return InstallationState.NotInstalled;
            }

            return InstallationState.Installed;
        }

        /// <summary>
        /// Any state other than Installed becomes Installed, and Installed becomes NotInstalled;
        /// exceptions from the inner rule propagate unchanged.
        /// </summary>
        private InstallationState GetOppositeInstallationState(DetectionInfoBase detectionInfo)
        {
            if (GetInstallationState(detectionInfo) != InstallationState.Installed)
            {
                return InstallationState.Installed;
            }

            return InstallationState.NotInstalled;
        }
    }
}
