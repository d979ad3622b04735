using Telerik.CommonInstaller.DataModels.Interfaces;

namespace Telerik.CommonInstaller.DataModels
{
    public enum PackagePolicy
    {
        InstallAll,
        InstallAny
    }

    /// <summary>
    /// Used by MsiInstallerInfo, which defaults an empty value to SingleVersionInstalled.
    /// </summary>
    public enum UpgradeStrategy
    {
        Unknown,
        ParallelMajorVersions,
        SingleVersionInstalled
    }
}
