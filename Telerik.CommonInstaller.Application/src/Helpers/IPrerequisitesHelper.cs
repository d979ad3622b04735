using System.Collections.Generic;
using Telerik.CommonInstaller.DataModels.Interfaces;

namespace Telerik.CommonInstaller.Application.Helpers
{
    /// <summary>
    /// Finds the prerequisites of packages that are not installed yet.
    /// </summary>
    public interface IPrerequisitesHelper
    {
        IList<IInstallPackage> GetMissingBlockedPrerequisites(IInstallPackage installerInfo);

        IList<IInstallPackage> GetMissingNotBlockedPrerequisites(IInstallPackage installerInfo);

        IList<IInstallPackage> GetMissingNotBlockedPrerequisites(IList<IInstallPackage> installPackages);
    }
}
