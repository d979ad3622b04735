using System.Collections.Generic;
using Telerik.CommonInstaller.Application.Actions;

namespace Telerik.CommonInstaller.Application.Estimation
{
    /// <summary>
    /// The disk space estimate of each package of a set of install actions.
    /// </summary>
    public interface IPackageEstimationRetriever
    {
        IEnumerable<IPackageEstimate> GetEstimationsPerPackage(IEnumerable<InstallActionBase> installActions);
    }
}
