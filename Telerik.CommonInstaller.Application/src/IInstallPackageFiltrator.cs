/*
 * Chooses, for one product, the packages an install, change, repair or removal during a change
 * works on. All but the removal query come in two forms; one takes a flag saying whether
 * prerequisite packages are included, and the shorter form leaves that choice to the
 * implementation.
 */
using System.Collections.Generic;
using Telerik.CommonInstaller.DataModels.Interfaces;

namespace Telerik.CommonInstaller.Application
{
    /// <summary>
    /// Picks the packages of a product that an install, change, repair or removal works on.
    /// </summary>
    public interface IInstallPackageFiltrator
    {
        IEnumerable<IInstallPackage> GetProductPackagesToBeInstalled(IInstallable product);

        IEnumerable<IInstallPackage> GetProductPackagesToBeInstalled(IInstallable product, bool includePrerequisites);

        IEnumerable<IInstallPackage> GetProductPackagesToBeModified(IInstallable product);

        IEnumerable<IInstallPackage> GetProductPackagesToBeModified(IInstallable product, bool includePrerequisites);

        IEnumerable<IInstallPackage> GetProductPackagesToBeRepaired(IInstallable product);

        IEnumerable<IInstallPackage> GetProductPackagesToBeRepaired(IInstallable product, bool includePrerequisites);

        IEnumerable<IInstallPackage> GetProductPackagesToBeRemovedDuringModify(IInstallable product);
    }
}
