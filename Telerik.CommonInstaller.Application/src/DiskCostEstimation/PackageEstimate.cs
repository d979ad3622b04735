/*
 * Immutable record of one package's estimated download and install size, with the product and
 * group it belongs to, the packages depending on it, and whether it is a product package or a
 * prerequisite.
 */
using System.Collections.Generic;
using Telerik.CommonInstaller.Application.DataModel;
using Telerik.CommonInstaller.DataModels.Interfaces;

namespace Telerik.CommonInstaller.Application.DiskCostEstimation
{
    public class PackageEstimate : IPackageEstimate
    {
        public PackageEstimate(string packageName, string productName, string productGroupName, IEnumerable<string> dependentPackages, double downloadEstimate, double installEstimate, PackageType packageType)
        {
            Name = packageName;
            ProductName = productName;
            ProductGroupName = productGroupName;
            DependentPackages = dependentPackages;
            DownloadEstimate = downloadEstimate;
            InstallEstimate = installEstimate;
            PackageType = packageType;
        }

        public string Name { get; private set; }

        public string ProductName { get; private set; }

        public string ProductGroupName { get; private set; }

        /// <summary>
        /// As PackageEstimationRetriever fills it, this holds the installer names of the packages
        /// that need a prerequisite, and it is empty for product packages.
        /// </summary>
        public IEnumerable<string> DependentPackages { get; private set; }

        public double DownloadEstimate { get; private set; }

        public double InstallEstimate { get; private set; }

        public PackageType PackageType { get; private set; }
    }
}
