/*
 * Works out why a package cannot be installed. It checks the installer's blocking and required
 * conditions through an installation state detector and asks the prerequisites helper for missing
 * blocked prerequisites. GetPackageBlockingIssues collects every applicable message in a fixed
 * order. GetBlockingIssuesShortDescription returns one headline for the first kind of issue found.
 * Both public methods query the detector and the helper afresh on each call, and nothing is cached
 * between calls.
 */
using System.Collections.Generic;
using System.Linq;
using Telerik.CommonInstaller.DataModels.Interfaces;
using Telerik.CommonInstaller.Detection;

namespace Telerik.CommonInstaller.Application.Helpers
{
    /// <summary>
    /// Checks for blocking and required issues, and missing blocked prerequisite dependent on them.
    /// </summary>
    public class PackageBlockingIssuesChecker : IPackageBlockingIssuesChecker
    {
        /// <summary>
        /// Holds the short text description of the blocking condition.
        /// </summary>
        private const string BlockingConditionShortDescription = "INCOMPATIBLE SOFTWARE INSTALLED";

        /// <summary>
        /// Holds the short text description  of the required condition.
        /// </summary>
        private const string RequiredConditionShortDescription = "ADDITIONAL SOFTWARE REQUIRED";
        
        /// <summary>
        /// The prerequisite helper.
        /// </summary>
        private readonly IPrerequisitesHelper prerequisitesHelper;

        /// <summary>
        /// The installation state detector.
        /// </summary>
        private readonly IInstallationStateDetector installationStateDetector;

        /// <summary>
        /// Initializes a new instance of the <see cref="PackageBlockingIssuesChecker"/> class.
        /// </summary>
        /// <param name="prerequisitesHelper">The prerequisite helper.</param>
        public PackageBlockingIssuesChecker(IPrerequisitesHelper prerequisitesHelper)
            : this(prerequisitesHelper, new InstallationStateDetector())
        {
        }

        /// <summary>
        /// Lets a detector be supplied directly; the public constructor passes a new
        /// InstallationStateDetector.
        /// </summary>
        internal PackageBlockingIssuesChecker(IPrerequisitesHelper prerequisitesHelper, IInstallationStateDetector installationStateDetector)
        {
            this.prerequisitesHelper = prerequisitesHelper;
            this.installationStateDetector = installationStateDetector;
        }

        /// <summary>
        /// Gets package blocking issues.
        /// </summary>
        /// <param name="package">package.</param>
        /// <returns>Collection of blocking issues.</returns>
        public IEnumerable<string> GetPackageBlockingIssues(IInstallPackage package)
        {
            // Messages are added in this order: blocking condition, then missing required
            // condition, then missing blocked prerequisites. Empty strings and duplicates are
            // skipped, such as two prerequisites with the same installer name.
            List<string> blockingIssues = new List<string>();
            var packageBlockingCondition = this.GetPackageBlockingCondition(package);
            if (!string.IsNullOrEmpty(packageBlockingCondition) && !blockingIssues.Contains(packageBlockingCondition))
            {
                blockingIssues.Add(packageBlockingCondition);
            }

            var missingRequiredCondition = this.GetMissingRequiredCondition(package);
            if (!string.IsNullOrEmpty(missingRequiredCondition) && !blockingIssues.Contains(missingRequiredCondition))
            {
                blockingIssues.Add(missingRequiredCondition);
            }
            
            // The Select mapping in GetMissingBlockedPrerequisites is deferred and only runs as
            // this loop enumerates it.
            var missingBlockedPrerequisites = this.GetMissingBlockedPrerequisites(package);
            foreach (var missingBlockedPrerequisite in missingBlockedPrerequisites)
            {
                if (!string.IsNullOrEmpty(missingBlockedPrerequisite) && !blockingIssues.Contains(missingBlockedPrerequisite))
                {
                    blockingIssues.Add(missingBlockedPrerequisite);
                }
            }

            return blockingIssues;
        }

        /// <summary>
        /// Gets blocking issues short description.
        /// </summary>
        /// <param name="package">package.</param>
        /// <returns>short description.</returns>
        public string GetBlockingIssuesShortDescription(IInstallPackage package)
        {
            // Precedence is blocking condition first, then missing required condition, then
            // missing blocked prerequisites. Both requirement cases share the same headline, and a
            // package with no issue gets an empty string.
            string blockingCondition = this.GetPackageBlockingCondition(package);
            if (!string.IsNullOrEmpty(blockingCondition))
            {
                return BlockingConditionShortDescription;
            }

            string requiredCondition = this.GetMissingRequiredCondition(package);
            if (!string.IsNullOrEmpty(requiredCondition))
            {
                return RequiredConditionShortDescription;
            }

            var missingBlockedPrerequisites = this.GetMissingBlockedPrerequisites(package);
            // Count() enumerates the deferred query in full just to test whether it is empty.
            if (missingBlockedPrerequisites.Count() != 0)
            {
                return RequiredConditionShortDescription;
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns a message only when a blocking condition is defined and detected as Installed;
        /// otherwise it returns an empty string, which callers treat as no issue.
        /// </summary>
        private string GetPackageBlockingCondition(IInstallPackage package)
        {
            // check for installed products that can block the installation
            if (package.Installer.BlockingCondition != null && this.installationStateDetector.GetInstallationState(package.Installer.BlockingCondition) == InstallationState.Installed)
            {
                return string.Format("Incompatible software installed: {0}.", package.Installer.BlockingCondition.Name);
            }

            return string.Empty;
        }

        /// <summary>
        /// Reports an issue only for a detected state of exactly NotInstalled; a null required
        /// condition or any other state yields an empty string.
        /// </summary>
        private string GetMissingRequiredCondition(IInstallPackage package)
        {
            // check the required not met issue
            if (package.Installer.RequiredCondition != null && this.installationStateDetector.GetInstallationState(package.Installer.RequiredCondition) == InstallationState.NotInstalled)
            {
                return string.Format("Requires {0}.", package.Installer.RequiredCondition.Name);
            }

            return string.Empty;
        }

        private IEnumerable<string> GetMissingBlockedPrerequisites(IInstallPackage package)
        {
            // Each missing blocked prerequisite becomes "Requires <installer name>.", the same
            // wording as a missing required condition.
            return this.prerequisitesHelper.GetMissingBlockedPrerequisites(package).Select(pr => string.Format("Requires {0}.", pr.Installer.Name));
        }
    }
}
