using System.Collections.Generic;
using Telerik.CommonInstaller.Application.Actions;

namespace Telerik.CommonInstaller.Application.Estimation.DiskCost
{
    /// <summary>
    /// The megabytes a set of install actions needs, in total and per drive.
    /// </summary>
    public interface IActionDiskSpaceEstimationHelper
    {
        DiskCostEstimate GetDiskCostEstimate(IEnumerable<InstallActionBase> productActions, string installDir);

        double GetInstallSpaceEstimate(IEnumerable<InstallActionBase> productActions, bool includeWinDirEstimate);

        double GetDownloadSpaceEstimate(IEnumerable<InstallActionBase> productActions);

        double GetTotalDiskSpaceEstimate(IEnumerable<InstallActionBase> productActions);
    }
}
