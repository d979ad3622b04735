using Telerik.CommonInstaller.DataModels.Interfaces;

namespace Telerik.CommonInstaller.Application.Estimation.DiskCost
{
    /// <summary>
    /// The megabytes one package needs to download and to install.
    /// </summary>
    public interface IPackageDiskSpaceEstimationHelper
    {
        double GetDownloadSpaceEstimate(IInstallPackage package);

        double GetInstallSpaceEstimate(IInstallPackage package, bool includeWinDirEstimate);
    }
}
