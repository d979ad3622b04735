/*
 * Lists the install packages an install action works on, with an overload taking
 * includePrerequisites so the caller can choose whether prerequisites are among them.
 */
using System.Collections.Generic;
using Telerik.CommonInstaller.Application.Actions;
using Telerik.CommonInstaller.DataModels.Interfaces;

namespace Telerik.CommonInstaller.Application.Estimation
{
    /// <summary>
    /// The packages an install action works on.
    /// </summary>
    public interface IPackageRetriever
    {
        IEnumerable<IInstallPackage> GetPackagesForAction(InstallActionBase productAction);

        IEnumerable<IInstallPackage> GetPackagesForAction(InstallActionBase productAction, bool includePrerequisites);
    }
}
