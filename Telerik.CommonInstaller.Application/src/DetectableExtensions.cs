/*
 * Extension methods that report whether a detectable component is installed. Each result is stored
 * per detection info in a static cache guarded by one lock. A result stays cached until
 * RefreshCache clears the cache, so callers must refresh after an install or uninstall to see a
 * new state. Detection is delegated to a static InstallationDetectorHelper, which can be replaced
 * through the internal DetectionHelper property.
 */
using System.Collections.Generic;
using System.Linq;
using Telerik.CommonInstaller.Application.Helpers.RelatedInstallerDetector;
using Telerik.CommonInstaller.Detection;
using Telerik.CommonInstaller.DataModels;
using Telerik.CommonInstaller.DataModels.Detection;
using Telerik.CommonInstaller.DataModels.Interfaces;

namespace Telerik.CommonInstaller.Application
{
    public static class DetectableExtensions
    {
        /// <summary>
        /// Keys compare by DetectionInfoBase equality, so two separate info objects share an entry
        /// only if that type treats them as equal.
        /// </summary>
        private static readonly Dictionary<DetectionInfoBase, InstallationState> Cache = new Dictionary<DetectionInfoBase,InstallationState>();
        private static readonly object syncObject = new object();

        internal static InstallationDetectorHelper DetectionHelper { get; set; }

        static DetectableExtensions()
        {
            DetectableExtensions.DetectionHelper = new InstallationDetectorHelper();
        }

        public static void RefreshCache()
        {
            lock (syncObject)
            {
                DetectableExtensions.Cache.Clear();
            }
        }

        public static InstallationState GetInstallationState(this DetectionInfoBase detectionInfo)
        {
            if (detectionInfo == null)
            {
                // A null detection info counts as uninstalled instead of throwing.
                return InstallationState.Uninstalled;
            }

            lock (syncObject)
            {
                if (DetectableExtensions.Cache.ContainsKey(detectionInfo))
                {
                    return DetectableExtensions.Cache[detectionInfo];
                }
                else
                {
                    // Detection runs inside the lock, so concurrent callers wait for each other
                    // even for different keys. If detection throws, nothing is cached.
                    var result = DetectableExtensions.DetectionHelper.GetInstallationState(detectionInfo);
                    DetectableExtensions.Cache.Add(detectionInfo, result);
                    return result;
                }
            }
        }

        public static InstallationState GetInstallationState(this IDetectableComponent component)
        {
            // A null component throws, but a component whose DetectionInfo is null yields
            // Uninstalled.
            return component.DetectionInfo.GetInstallationState();
        }

        public static bool GetIsNewerInstalled(this IMsiInstallerInfo component)
        {
            // This is not cached: each call builds a new detector and queries installs by upgrade
            // code. The result is true when any of them is related as a newer version.
            var relatedInstallerDetector = new RelatedInstallerDetector();
            var relatedInstallers = relatedInstallerDetector.GetRelatedInstallations(component);
            return relatedInstallers.Any(x => x.Relation == InstallerRelation.NewerVersion);
        }
    }
}
