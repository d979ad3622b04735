/*
 * Read-only view of a Windows Installer package. It exposes the arguments, version, product and
 * upgrade codes, upgrade strategy, extra name-value parameters, repair flag and the upgrade codes
 * of related installers.
 */
using Telerik.CommonInstaller.DataModels.Detection;
using System.Collections.Generic;
using System;

namespace Telerik.CommonInstaller.DataModels.Interfaces
{
    public interface IMsiInstallerInfo : IInstallerInfo, IDetectableComponent
    {
        string Arguments { get; }
        Version Version { get; }
        Guid ProductCode { get; }
        Guid UpgradeCode { get; }
        UpgradeStrategy UpgradeStrategy { get; }
        IDictionary<string, string> AdditionalParameters { get; }
        bool HasRepair { get; }
        List<Guid> RelatedInstallersUpgradeCodes { get; }
    }
}
