using System.Collections.Generic;
using System.Linq;
using Telerik.CommonInstaller.DataModels.Interfaces;
using Telerik.CommonInstaller.Detection;

namespace Telerik.CommonInstaller.Application.Helpers
{
    internal static class IProductExtensions
    {
        /// <summary>
        /// Returns Installed as soon as one package is installed. An empty InstallPackages gives
        /// NotInstalled.
        /// </summary>
        public static InstallationState GetInstallationState(this IInstallInfo telerikProduct)
        {
            var detector = new InstallationStateDetector();

            // If any package is installed, count it as installed.
            foreach (var package in telerikProduct.InstallPackages)
            {
                if (detector.GetInstallationState(package.Installer) == InstallationState.Installed)
                {
                    return InstallationState.Installed;
                }
            }

            return InstallationState.NotInstalled;
        }

        /// <summary>
        /// The packages with no blocking issues: no incompatible software installed, no required
        /// software missing and no blocked critical prerequisite missing.
        /// </summary>
        public static IList<IInstallPackage> GetNonBlockedPackages(this IInstallInfo installInfo)
        {
            var blockingIssuesChecker = new PackageBlockingIssuesChecker(new PrerequisitesHelper());
            return installInfo.InstallPackages.Where(p => !blockingIssuesChecker.GetPackageBlockingIssues(p).Any()).ToList();
        }
    }
}
