/*
 * Turns a set of install actions into one flat list of size estimates. GetEstimationsPerPackage
 * asks the package retriever for each action's packages. GetPrerequisiteToPackagesMap then asks
 * the prerequisites helper which missing, not-blocked prerequisites each package needs, and groups
 * those packages by prerequisite. GetEstimationsFromProductPackageInfos emits one prerequisite
 * estimate per map key and then one product estimate per package, taking download and install
 * figures from the disk space helper. For example, packages A and B that both need P give P
 * (dependents A, B), then A, then B.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.CommonInstaller.Application.Actions;
using Telerik.CommonInstaller.Application.Estimation.DiskCost;
using Telerik.CommonInstaller.Application.Helpers;
using Telerik.CommonInstaller.DataModels.Interfaces;

namespace Telerik.CommonInstaller.Application.Estimation
{
    /// <summary>
    /// Builds per-package download and install estimates, counting each shared prerequisite once
    /// and listing the packages that need it.
    /// </summary>
    public class PackageEstimationRetriever : IPackageEstimationRetriever
    {
        private readonly IPackageRetriever packageRetriever;
        private readonly IPackageDiskSpaceEstimationHelper diskSpaceEstimationHelper;
        private readonly IPrerequisitesHelper prerequisitesHelper;

        /// <summary>
        /// Keeps each action's product next to the packages returned for it, so product name and
        /// group are still known when the packages are estimated.
        /// </summary>
        private class ProductPackageInfo
        {
            public Telerik.CommonInstaller.Application.DataModel.ProductVersion Product { get; set; }

            public IEnumerable<IInstallPackage> Packages { get; set; }
        }

        public PackageEstimationRetriever(IPackageRetriever packageRetriever, IPackageDiskSpaceEstimationHelper diskSpaceEstimationHelper, IPrerequisitesHelper prerequisitesHelper)
        {
            this.packageRetriever = packageRetriever;
            this.diskSpaceEstimationHelper = diskSpaceEstimationHelper;
            this.prerequisitesHelper = prerequisitesHelper;
        }

        public IEnumerable<IPackageEstimate> GetEstimationsPerPackage(IEnumerable<InstallActionBase> installActions)
        {
            // ToArray fixes the package lists, so the map and the product loop see the same
            // packages and the retriever is called once per action.
            return GetEstimationsFromProductPackageInfos(
                installActions.Select(ia => new ProductPackageInfo
                {
                    Product = ia.Product,
                    Packages = this.packageRetriever.GetPackagesForAction(ia, false)
                }).ToArray()
            );
        }

        /// <summary>
        /// Both the map and the product loop enumerate productPackageInfos and each Packages
        /// sequence, so the input is expected to be materialized already.
        /// </summary>
        private IEnumerable<IPackageEstimate> GetEstimationsFromProductPackageInfos(IEnumerable<ProductPackageInfo> productPackageInfos)
        {
            var estimates = new List<IPackageEstimate>();

            var packagePrereqMap = this.GetPrerequisiteToPackagesMap(productPackageInfos);
            foreach (var kvp in packagePrereqMap)
            {
                // The map only creates an entry together with its first dependent, so an empty
                // list means the map was built wrong.
                if (kvp.Value.Count == 0)
                {
                    throw new Exception("Every prerequisite should have dependent packages.");
                }

                // Prerequisite rows have no product name and a fixed group label. Their dependent
                // names come in the order the dependents were met, and a package returned under
                // two actions is listed twice.
                estimates.Add(
                    new PackageEstimate(
                        packageName: kvp.Key.Installer.Name,
                        productName: null,
                        productGroupName: "PREREQUISITES",
                        dependentPackages: kvp.Value.Select(p => p.Installer.Name).ToArray(),
                        downloadEstimate: this.diskSpaceEstimationHelper.GetDownloadSpaceEstimate(kvp.Key),
                        installEstimate: this.diskSpaceEstimationHelper.GetInstallSpaceEstimate(kvp.Key, true),
                        packageType: PackageType.Prerequisite
                    )
                );
            }

            // Product packages come after all prerequisites in the result, grouped by product in
            // the order of the actions.
            foreach (var productPackageInfo in productPackageInfos)
            {
                // A package returned for two actions yields two product estimates here, one under
                // each product.
                foreach (var package in productPackageInfo.Packages)
                {
                    estimates.Add(
                        new PackageEstimate(
                            packageName: package.Installer.Name,
                            productName: productPackageInfo.Product.Name,
                            productGroupName: productPackageInfo.Product.Group,
                            dependentPackages: new string[0],
                            downloadEstimate: this.diskSpaceEstimationHelper.GetDownloadSpaceEstimate(package),
                            installEstimate: this.diskSpaceEstimationHelper.GetInstallSpaceEstimate(package, true),
                            packageType: PackageType.Product
                        )
                    );
                }
            }

            return estimates;
        }

        /// <summary>
        /// Builds a dictionary of perequisites mapped to their dependent packages.
        /// </summary>
        private Dictionary<IInstallPackage, IList<IInstallPackage>> GetPrerequisiteToPackagesMap(IEnumerable<ProductPackageInfo> productPackageInfos)
        {
            var prerequisitesMap = new Dictionary<IInstallPackage, IList<IInstallPackage>>();

            // Flattening across all actions lets one prerequisite collect dependents from
            // different products into a single entry.
            foreach (var @package in productPackageInfos.SelectMany(pc => pc.Packages).ToArray())
            {
                // ToArray runs the helper's query once per package before the inner loop walks its
                // result.
                var packagePrereqs = this.prerequisitesHelper.GetMissingNotBlockedPrerequisites(@package).ToArray();

                foreach (var prereq in packagePrereqs)
                {
                    // Whether prerequisites merge depends on the key equality of the returned
                    // IInstallPackage objects. An equal key appends to the existing list, so P
                    // needed first by A and then by B ends as P -> [A, B].
                    if (!prerequisitesMap.ContainsKey(prereq))
                    {
                        prerequisitesMap.Add(prereq, new List<IInstallPackage> {@package});
                    }
                    else
                    {
                        prerequisitesMap[prereq].Add(@package);
                    }
                }
            }

            // An empty input, or packages with no missing prerequisites, give an empty map, so the
            // result then holds only product estimates.
            return prerequisitesMap;
        }
    }
}
