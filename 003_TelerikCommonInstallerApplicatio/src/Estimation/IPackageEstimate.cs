using System.Collections.Generic;

namespace Telerik.CommonInstaller.Application.Estimation
{
    /// <summary>
    /// The disk space one package needs, as the estimation details show it.
    /// </summary>
    public interface IPackageEstimate
    {
        string Name { get; }

        string ProductName { get; }

        string ProductGroupName { get; }

        IEnumerable<string> DependentPackages { get; }

        double DownloadEstimate { get; }

        double InstallEstimate { get; }

        PackageType PackageType { get; }
    }
}
