/*
 * Wraps a Windows Installer product found on this machine in the IMsiInstallerInfo shape, so it
 * can be handled alongside catalogue installers. The constructor fixes its name, version and both
 * codes, and builds its detection from the product code. All other members start unset and only
 * get values through their public setters.
 */
using System;
using System.Collections.Generic;
using Telerik.CommonInstaller.DataModels;
using Telerik.CommonInstaller.DataModels.Detection;
using Telerik.CommonInstaller.DataModels.Installation;
using Telerik.CommonInstaller.DataModels.Interfaces;
using Telerik.CommonInstaller.DataModels.PostInstallerActions;

namespace Telerik.CommonInstaller.Detection
{
    /// <summary>
    /// An MSI product found installed on the machine, known only by what Windows Installer reports
    /// of it: name, version, product code and the upgrade code it was found under. Catalogue data
    /// (fields, prerequisites, arguments) stays empty.
    /// </summary>
    public class DetectedMsiInstallerInfo : IMsiInstallerInfo
    {
        public DetectedMsiInstallerInfo(string name, Version version, Guid productCode, Guid upgradeCode)
        {
            this.Name = name;
            this.Version = version;
            this.ProductCode = productCode;
            this.UpgradeCode = upgradeCode;
            // Detection uses the exact product code rather than the upgrade code, so the entry
            // reads as installed only while this particular product is present.
            this.DetectionInfo = new ProductCodeDetectionInfo { ProductCode = productCode };
        }

        public string Name { get; private set; }

        public Version Version { get; private set; }

        public Guid ProductCode { get; private set; }

        public Guid UpgradeCode { get; private set; }

        public DetectionInfoBase DetectionInfo { get; private set; }

        /// <summary>
        /// No private setter from here down is assigned, so these members stay null, false, zero or
        /// the enum's default.
        /// </summary>
        public string Arguments { get; private set; }

        public UpgradeStrategy UpgradeStrategy { get; private set; }

        public IDictionary<string, string> AdditionalParameters { get; private set; }

        public bool HasRepair { get; private set; }

        public List<Guid> RelatedInstallersUpgradeCodes { get; private set; }

        public bool Hidden { get; private set; }

        public double RequiredSpaceEstimate { get; private set; }

        /// <summary>
        /// This member and the reference lists below have public setters, so a caller can attach
        /// them after construction.
        /// </summary>
        public InstallerTimeEstimate TimeEstimate { get; set; }

        public DetectionInfoBase BlockingCondition { get; private set; }

        public DetectionInfoBase RequiredCondition { get; private set; }

        public IList<IPrerequisiteInfo> Prerequisites { get; private set; }

        public string ShortName { get; private set; }

        public IList<InputFieldInfo> InputFields { get; private set; }

        public List<InputFieldInfoRef> InputFieldInfoRefs { get; set; }

        public IList<IAdditionalSoftwareInfo> AdditionalSoftwareInfos { get; set; }

        public List<AdditionalSoftwareRef> AdditionalSoftwareRefs { get; set; }

        public List<StartProcessActionInfo> PostInstallActions { get; private set; }
    }
}
