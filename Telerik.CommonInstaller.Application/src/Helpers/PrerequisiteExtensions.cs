/*
 * Extension checks on a prerequisite. CheckBlocked applies the blocking and required condition
 * tests to the prerequisite's install package, and CheckApplicable decides whether the
 * prerequisite's own condition holds.
 */
using Telerik.CommonInstaller.Detection;
using Telerik.CommonInstaller.DataModels;
using Telerik.CommonInstaller.DataModels.Interfaces;

namespace Telerik.CommonInstaller.Application.Helpers
{
    using Telerik.CommonInstaller.Detection;
    public static class PrerequisiteExtensions
    {
        public static bool CheckBlocked(this IPrerequisiteInfo prerequisite)
        {
            // A new detector is created on each call, so every check reads the installation state
            // as it is at that moment.
            InstallationStateDetector prerequisiteDetector = new InstallationStateDetector();

            // Blocking condition installed?
            if (prerequisite.InstallPackage.Installer.BlockingCondition != null &&
                prerequisiteDetector.GetInstallationState(prerequisite.InstallPackage.Installer.BlockingCondition) == InstallationState.Installed)
            {
                // Either condition alone is enough to report the prerequisite as blocked.
                return true;
            }

            // Required condition not installed?
            if (prerequisite.InstallPackage.Installer.RequiredCondition != null &&
                prerequisiteDetector.GetInstallationState(prerequisite.InstallPackage.Installer.RequiredCondition) == InstallationState.NotInstalled)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// A prerequisite with no condition is always applicable; otherwise its condition must be
        /// detected as Installed.
        /// </summary>
        public static bool CheckApplicable(this IPrerequisiteInfo prerequisite)
        {
            InstallationStateDetector prerequisiteDetector = new InstallationStateDetector();
            return (prerequisite.PrerequisiteCondition == null) || (prerequisiteDetector.GetInstallationState(prerequisite.PrerequisiteCondition) == InstallationState.Installed);
        }
    }
}
