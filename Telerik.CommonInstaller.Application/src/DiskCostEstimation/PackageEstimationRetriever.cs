/*
 * Turns a batch of install actions into per-package disk estimates. GetInstallationDetails gathers
 * each action's product packages without prerequisites. AggregatePackageInfo then emits one entry
 * per missing, non-blocked prerequisite, followed by one entry per product package. Grouping by
 * prerequisite counts a prerequisite shared by several packages once, while still recording which
 * packages need it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.CommonInstaller.Application.Actions;
using Telerik.CommonInstaller.Application.DataModel;
using Telerik.CommonInstaller.Application.Helpers;
using Telerik.CommonInstaller.DataModels.Interfaces;

namespace Telerik.CommonInstaller.Application.DiskCostEstimation
{
    public class PackageEstimationRetriever : IPackageEstimationRetriever
    {
        private readonly IPackageRetriever packageRetriever;
        private readonly IPackageDiskSpaceEstimationHelper diskSpaceEstimationHelper;
        private readonly IPrerequisitesHelper prerequisitesHelper;

        public PackageEstimationRetriever(IPackageRetriever packageRetriever, IPackageDiskSpaceEstimationHelper diskSpaceEstimationHelper, IPrerequisitesHelper prerequisitesHelper)
        {
            this.packageRetriever = packageRetriever;
            this.diskSpaceEstimationHelper = diskSpaceEstimationHelper;
            this.prerequisitesHelper = prerequisitesHelper;
        }

        public IEnumerable<IPackageEstimate> GetInstallationDetails(IEnumerable<InstallActionBase> installActions)
        {
            // Excludes prerequisites so that they enter the estimate only through the prerequisite
            // map. ToArray fetches the packages once, because the aggregation enumerates the list
            // twice.
            return this.AggregatePackageInfo(installActions.Select(ia => new ProductPackageInfo { Product = ia.Product, Packages = packageRetriever.GetPackagesForAction(ia, false) }).ToArray());
        }

        private IEnumerable<IPackageEstimate> AggregatePackageInfo(IEnumerable<ProductPackageInfo> productPackageInfos)
        {
            var productPackagesEstimates = new List<IPackageEstimate>();

            var prerequisiteToDependentPackages = GetPrerequisiteToPackagesMap(productPackageInfos);
            foreach (var prerequisiteToDependentPackage in prerequisiteToDependentPackages)
            {
                // The map builder creates each key together with its first dependent, so every key
                // it produces has at least one.
                if (prerequisiteToDependentPackage.Value.Count == 0)
                {
                    throw new Exception("Every prerequisite should have dependent packages.");
                }

                // Prerequisite entries carry no product name, the fixed group "PREREQUISITES", and
                // their dependents' installer names. If P is needed by A and B, one entry P is
                // produced with dependents [A, B], and P's size is estimated once.
                productPackagesEstimates.Add(
                     new PackageEstimate(
                        prerequisiteToDependentPackage.Key.Installer.Name,
                        null,
                        "PREREQUISITES",
                         prerequisiteToDependentPackage.Value.Select(p => p.Installer.Name).ToArray(),
                         this.diskSpaceEstimationHelper.GetDownloadEstimate(prerequisiteToDependentPackage.Key),
                         this.diskSpaceEstimationHelper.GetInstallEstimate(prerequisiteToDependentPackage.Key, true),
                         PackageType.Prerequisite));
            }

            // Product packages follow the prerequisites, each with an empty dependents list.
            foreach (var productPackageInfo in productPackageInfos)
            {
                foreach (var package in productPackageInfo.Packages)
                {
                    productPackagesEstimates.Add(
                                 new PackageEstimate(
                                    package.Installer.Name,
                                    productPackageInfo.Product.Name,
                                    productPackageInfo.Product.Group,
                                    new string[] { },
                                    this.diskSpaceEstimationHelper.GetDownloadEstimate(package),
                                    this.diskSpaceEstimationHelper.GetInstallEstimate(package, true),
                                    PackageType.Product));
                }
            }

            return productPackagesEstimates;
        }

        private class ProductPackageInfo
        {
            public ProductVersionBase Product { get; set; }

            public IEnumerable<IInstallPackage> Packages { get; set; }
        }

        /// <summary>
        /// Inverts each package's missing, non-blocked prerequisites into a map from prerequisite
        /// to the packages needing it. A package appearing under two actions is appended twice to
        /// the same prerequisite's list.
        /// </summary>
        private Dictionary<IInstallPackage, IList<IInstallPackage>> GetPrerequisiteToPackagesMap(IEnumerable<ProductPackageInfo> productPackageInfos)
        {
            var prerequisitesToPackages = new Dictionary<IInstallPackage, IList<IInstallPackage>>();

            foreach (var package in productPackageInfos.SelectMany(pc => pc.Packages).ToArray())
            {
                var missingNotBlockedPrerequisites = this.prerequisitesHelper.GetMissingNotBlockedPrerequisites(package).ToArray();

                foreach (var missingNotBlockedPrerequisite in missingNotBlockedPrerequisites)
                {
                    if (!prerequisitesToPackages.ContainsKey(missingNotBlockedPrerequisite))
                    {
                        prerequisitesToPackages.Add(missingNotBlockedPrerequisite, new List<IInstallPackage> { package });
                        continue;
                    }

                    prerequisitesToPackages[missingNotBlockedPrerequisite].Add(package);
                }
            }

            return prerequisitesToPackages;
        }
    }
}
