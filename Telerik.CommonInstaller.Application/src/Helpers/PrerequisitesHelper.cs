using System.Collections.Generic;
using System.Linq;
using Telerik.CommonInstaller.DataModels.Detection;
using Telerik.CommonInstaller.DataModels.Interfaces;
using Telerik.CommonInstaller.Detection;

namespace Telerik.CommonInstaller.Application.Helpers
{
    /// <summary>
    /// Finds the prerequisites of install packages that are not installed here. Every public method
    /// walks the prerequisite tree again, so detection runs on each call.
    /// </summary>
    public class PrerequisitesHelper : IPrerequisitesHelper
    {
        public IList<IInstallPackage> GetMissingPrerequisites(IInstallPackage installerInfo)
        {
            // The result is dependency-first: a nested prerequisite comes before the prerequisite
            // that requires it.
            return GetMissingPrerequisitesRecursive(installerInfo.Installer.Prerequisites).Select(i => i.InstallPackage).ToArray();
        }

        public IList<IInstallPackage> GetMissingBlockedPrerequisites(IInstallPackage installerInfo)
        {
            // Keeps only entries that are both blocked and critical. A blocked, non-critical
            // prerequisite is in neither this list nor the not-blocked list.
            return
            GetMissingPrerequisitesRecursive(installerInfo.Installer.Prerequisites).Where(x => x.CheckBlocked() && x.Critical).Select(i => i.InstallPackage).ToArray();
        }

        public IList<IInstallPackage> GetMissingNotBlockedPrerequisites(IInstallPackage installerInfo)
        {
            return 
            GetMissingPrerequisitesRecursive(installerInfo.Installer.Prerequisites).Where(x => !x.CheckBlocked()).Select(i=>i.InstallPackage).ToArray();
        }

        public IList<IInstallPackage> GetMissingPrerequisites(IList<IInstallPackage> installPackages)
        {
            // Per-package results are merged in package order, and a prerequisite shared by
            // several packages is added once.
            return ComposeDistinctList(installPackages, x => this.GetMissingPrerequisites(x));
        }

        public IList<IInstallPackage> GetMissingBlockedPrerequisites(IList<IInstallPackage> installPackages)
        {
            return ComposeDistinctList(installPackages, x => this.GetMissingBlockedPrerequisites(x));
        }

        public IList<IInstallPackage> GetMissingNotBlockedPrerequisites(IList<IInstallPackage> installPackages)
        {
            return ComposeDistinctList(installPackages, x => this.GetMissingNotBlockedPrerequisites(x));
        }

        /// <summary>
        /// Just a helper method for executing a function per element of a list and returning a new list with all results without duplicates.
        /// </summary>
        /// <typeparam name="T1">The type of the elements of the new list.</typeparam>
        /// <typeparam name="T2">The type of the elements of the existing list.</typeparam>
        /// <param name="list">The existing list.</param>
        /// <param name="composeFunction">The functions that returns a list of the new list type from and element in the old list.</param>
        /// <returns>A new list without duplicates.</returns>
        private static IList<T1> ComposeDistinctList<T1, T2>(IList<T2> list, System.Func<T2, IList<T1>> composeFunction)
        {
            // An empty input list yields an empty result.
            List<T1> composedList = new List<T1>();
            foreach (var packageInfo in list)
            {
                composedList.AddIfNotPresent(composeFunction(packageInfo));
            }

            return composedList;
        }


        /// <summary>
        /// Gets a list of the prerequisites of a given installer that are missing from the current machine. The search is recursive.
        /// </summary>
        /// <param name="prerequisites">The list of prerequisites that we should check.</param>
        /// <returns>A list of the undetected prerequisites.</returns>
        private static IList<IPrerequisiteInfo> GetMissingPrerequisitesRecursive(IList<IPrerequisiteInfo> prerequisites)
        {
            var missingPrerequisites = new List<IPrerequisiteInfo>();
            if (prerequisites == null)
            {
                return missingPrerequisites;
            }

            // A new detector is created at each recursion level.
            var detector = new InstallationStateDetector();

            foreach (var prerequisiteInfo in prerequisites)
            {
                // Make sure we do not add some prerequisite twice.
                if (!missingPrerequisites.Contains(prerequisiteInfo) && 
                    detector.GetInstallationState(prerequisiteInfo.InstallPackage.Installer) != InstallationState.Installed &&
                    prerequisiteInfo.CheckApplicable())
                {
                    // Add all missing prerequsites for this installer prerequisite.
                    if (prerequisiteInfo.InstallPackage.Installer.Prerequisites != null &&
                       prerequisiteInfo.InstallPackage.Installer.Prerequisites.Count > 0)
                    {
                        // Recursion only descends into prerequisites that are missing and
                        // applicable, so children of an installed prerequisite are never checked.
                        // The prerequisite graph must have no cycles, or this recursion never
                        // ends.
                        missingPrerequisites.AddIfNotPresent(
                                GetMissingPrerequisitesRecursive(
                                    prerequisiteInfo.InstallPackage.Installer.Prerequisites));
                    }
                    // Add it here, because we need to add the prerequisites before the prerequisite requiring them.
                    missingPrerequisites.Add(prerequisiteInfo);
                }
            }

            return missingPrerequisites;
        }
    }
}
