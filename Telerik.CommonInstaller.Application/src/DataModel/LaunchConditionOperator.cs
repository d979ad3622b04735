namespace Telerik.CommonInstaller.Application.DataModel
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Telerik.CommonInstaller.Application.Helpers;
    using Telerik.CommonInstaller.DataModels;
    using Telerik.CommonInstaller.DataModels.Interfaces;
    
    /// <summary>
    /// Provides methods to manage launch conditions of install packages
    /// </summary>
    public class LaunchConditionOperator
    {
        private readonly IInstallInfo installInfo;
        
        private readonly PackagePolicy packagePolicy;

        private readonly IPackageBlockingIssuesChecker packageBlockingIssuesChecker;

        /// <summary>
        /// Initializes a new instance of the LaunchConditionOperator class.
        /// </summary>
        /// <param name="installInfo">The install info.</param>
        /// <param name="packagePolicy">The package policy.</param>
        /// <param name="packageBlockingIssuesChecker">Receives all the blocking issues per package</param>
        public LaunchConditionOperator(IInstallInfo installInfo, PackagePolicy packagePolicy, IPackageBlockingIssuesChecker packageBlockingIssuesChecker)
        {
            this.installInfo = installInfo;
            this.packagePolicy = packagePolicy;
            this.packageBlockingIssuesChecker = packageBlockingIssuesChecker;
        }
        
        /// <summary>
        /// Checks if there are installation blocking issues
        /// </summary>
        /// <returns>True if there are blocking issues, false otherwise</returns>
        public bool CheckHasInstallationBlockingIssues()
        {
            // This enumerates every package's issues, whereas Any() could stop at the first issue.
            return this.GetInstallationBlockingIssues().Count() > 0;
        }

        /// <summary>
        /// Gets the installation blocking issues.
        /// </summary>
        /// <returns>Collection of blocking issue descriptions</returns>
        public virtual IEnumerable<string> GetInstallationBlockingIssues()
        {
            // Under the Installation policy, every package's issues block the install. Duplicate
            // messages appear only once.
            if (this.packagePolicy == PackagePolicy.Installation)
            {
                return this.installInfo.InstallPackages.SelectMany((p) => this.packageBlockingIssuesChecker.GetPackageBlockingIssues(p)).Distinct();
            }
            else if (this.packagePolicy == PackagePolicy.Informative)
            {
                // Under the Informative policy, one package with no issues is enough to clear
                // everything. Issues are reported only when every package has at least one.
                bool isAnyValid = this.installInfo.InstallPackages.Any((p) => this.packageBlockingIssuesChecker.GetPackageBlockingIssues(p).Count() == 0);

                if (isAnyValid)
                {
                    return new string[0];
                }

                return this.installInfo.InstallPackages.SelectMany((p) => this.packageBlockingIssuesChecker.GetPackageBlockingIssues(p)).Distinct();
            }

            // Any policy value other than these two throws.
            throw new NotSupportedException("Failed to get installation blocking issues due to unexpected package policy.");
        }

        /// <summary>
        /// Returns the short description of the first package that has one, in package order, or an
        /// empty string when no package has one.
        /// </summary>
        public string GetBlockingIssuesShortDescription()
        {
            // The checker is called again for the matching package below, so
            // GetBlockingIssuesShortDescription runs twice for that package.
            var firstPackageWithBlockingIssues = this.installInfo.InstallPackages.FirstOrDefault(p => !string.IsNullOrEmpty(this.packageBlockingIssuesChecker.GetBlockingIssuesShortDescription(p)));

            if (firstPackageWithBlockingIssues == null)
            {
                return string.Empty;
            }

            return this.packageBlockingIssuesChecker.GetBlockingIssuesShortDescription(firstPackageWithBlockingIssues);
        }
    }
}
