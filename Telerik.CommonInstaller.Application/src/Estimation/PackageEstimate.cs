/*
 * Holds the data used to estimate one install package: its name, product and product group, the
 * names of the packages it depends on, download and install estimates, and its package type, all
 * set once by the constructor. DependentPackages keeps the exact sequence passed in, so a lazily
 * evaluated sequence is evaluated again each time it is enumerated.
 */
using System.Collections.Generic;

namespace Telerik.CommonInstaller.Application.Estimation
{
    public class PackageEstimate : IPackageEstimate
    {
        public PackageEstimate(string packageName, string productName, string productGroupName, IEnumerable<string> dependentPackages, double downloadEstimate, double installEstimate, PackageType packageType)
        {
            this.Name = packageName;
            this.ProductName = productName;
            this.ProductGroupName = productGroupName;
            this.DependentPackages = dependentPackages;
            this.DownloadEstimate = downloadEstimate;
            this.InstallEstimate = installEstimate;
            this.PackageType = packageType;
        }

        public string Name { get; private set; }
        public string ProductName { get; private set; }
        public string ProductGroupName { get; private set; }
        public IEnumerable<string> DependentPackages { get; private set; }
        public double DownloadEstimate { get; private set; }
        public double InstallEstimate { get; private set; }

        public PackageType PackageType { get; private set; }

        public double DownloadTimeEstimate { get; private set; }

        public double InstallTimeEstimate { get; private set; }
    }
}
