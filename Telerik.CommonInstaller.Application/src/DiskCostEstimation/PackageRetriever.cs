/*
 * Selects which packages an install action touches by delegating to the package filtrator
 * according to the action's kind. Install and Update share one package set. Uninstall contributes
 * no packages, and any other action type throws.
 */
using System;
using System.Collections.Generic;
using Telerik.CommonInstaller.Application.Actions;
using Telerik.CommonInstaller.DataModels.Interfaces;

namespace Telerik.CommonInstaller.Application.DiskCostEstimation
{
    public class PackageRetriever : IPackageRetriever
    {
        private readonly IInstallPackageFiltrator packageFiltrator;

        public PackageRetriever(IInstallPackageFiltrator packageFiltrator)
        {
            this.packageFiltrator = packageFiltrator;
        }

        /// <summary>
        /// The single-argument overload includes prerequisites.
        /// </summary>
        public IEnumerable<IInstallPackage> GetPackagesForAction(InstallActionBase productAction)
        {
            return this.GetPackagesForAction(productAction, true);
        }

        public IEnumerable<IInstallPackage> GetPackagesForAction(InstallActionBase productAction, bool includePrerequisites)
        {
            // Uninstalling needs no packages, so it adds nothing to download or install estimates.
            if (productAction is UninstallAction)
            {
                return new IInstallPackage[] { };
            }

            if (productAction is InstallAction || productAction is UpdateAction)
            {
                return this.packageFiltrator.GetProductPackagesToBeInstalled(productAction.Product, includePrerequisites);
            }

            if (productAction is ModifyAction)
            {
                return this.packageFiltrator.GetProductPackagesToBeModified(productAction.Product, includePrerequisites);
            }

            if (productAction is RepairAction)
            {
                return this.packageFiltrator.GetProductPackagesToBeRepaired(productAction.Product, includePrerequisites);
            }

            throw new InvalidOperationException("Unexpected product action.");
        }
    }
}
