/*
 * Exposes one list of install packages; ProductInstallInfo implements it as read-only.
 */
using System.Collections.Generic;

namespace Telerik.CommonInstaller.DataModels.Interfaces
{
    public interface IInstallInfo
    {
        IList<IInstallPackage> InstallPackages { get; }
    }
}
