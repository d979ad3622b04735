/*
 * Chooses the install packages an action involves based on the action's runtime type. Uninstall
 * actions get an empty array. Install and update actions get packages to install, modify actions
 * get packages to modify and repair actions get packages to repair, each delegated to the
 * filtrator with the prerequisites flag. The one-argument overload always includes prerequisites.
 */
using System;
using System.Collections.Generic;
using Telerik.CommonInstaller.Application.Actions;
using Telerik.CommonInstaller.DataModels.Interfaces;

namespace Telerik.CommonInstaller.Application.Estimation
{
    public class PackageRetriever : IPackageRetriever
    {
        private readonly IInstallPackageFiltrator packageFiltrator;

        public PackageRetriever(IInstallPackageFiltrator packageFiltrator)
        {
            this.packageFiltrator = packageFiltrator;
        }

        public IEnumerable<IInstallPackage> GetPackagesForAction(InstallActionBase productAction)
        {
            return this.GetPackagesForAction(productAction, true);
        }

        public IEnumerable<IInstallPackage> GetPackagesForAction(InstallActionBase productAction, bool includePrerequisites)
        {
            // The type checks use "is", so an action subclass matches the first branch whose type
            // it derives from. The order of these checks therefore matters.
            if (productAction is UninstallAction || productAction is UninstallAllAction)
            {
                return new IInstallPackage[0];
            }

            if (productAction is InstallAction || productAction is UpdateAction)
            {
                return packageFiltrator.GetProductPackagesToBeInstalled(productAction.Product, includePrerequisites);
            }

            if (productAction is ModifyAction)
            {
                return packageFiltrator.GetProductPackagesToBeModified(productAction.Product, includePrerequisites);
            }

            if (productAction is RepairAction)
            {
                return packageFiltrator.GetProductPackagesToBeRepaired(productAction.Product, includePrerequisites);
            }

            // Any other InstallActionBase subclass reaches this throw, so a new action type needs
            // its own branch here.
            throw new InvalidOperationException("Unexpected product action.");
        }
    }
}
