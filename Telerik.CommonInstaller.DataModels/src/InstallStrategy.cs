using System.Xml.Serialization;
using Telerik.CommonInstaller.DataModels.Interfaces;

namespace Telerik.CommonInstaller.DataModels
{
    /// <summary>
    /// A product's install strategy, read from the strategies file; products without an entry get
    /// CreateDefault.
    /// </summary>
    public class InstallStrategy : IInstallStrategy
    {
        [XmlAttribute]
        public string ProductCode { get; set; }

        [XmlAttribute]
        public PackagePolicy PackagePolicy { get; set; }

        public static InstallStrategy CreateDefault(string productCode)
        {
            return new InstallStrategy { ProductCode = productCode, PackagePolicy = PackagePolicy.InstallAll };
        }
    }

    /// <summary>
    /// Installation (all packages must install) is the default, also named Latest; Informative
    /// lets one installable package do.
    /// </summary>
    public enum PackagePolicy
    {
        InstallAll,
        InstallAny,
        [XmlIgnore]
        Installation = InstallAll,
        [XmlIgnore]
        Latest = InstallAll,
        [XmlIgnore]
        Informative = InstallAny
    }

    /// <summary>
    /// Used by MsiInstallerInfo, which defaults an empty value to SingleVersionInstalled.
    /// </summary>
    public enum UpgradeStrategy
    {
        Unknown,
        ParallelMajorVersions,
        SingleVersionInstalled,
        ParallelInstall = ParallelMajorVersions,
        ParallelMajorMinorUpgrade = ParallelMajorVersions,
        SimpleUpgrade = SingleVersionInstalled
    }
}
