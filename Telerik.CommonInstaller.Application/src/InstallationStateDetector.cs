/*
 * Caches installation-state detection results in a process-wide static dictionary keyed by
 * detection info. Every instance shares these results until RefreshCache clears them.
 */
using System.Collections.Generic;
using Telerik.CommonInstaller.DataModels.Detection;
using Telerik.CommonInstaller.Detection;

namespace Telerik.CommonInstaller.Application
{
    public class InstallationStateDetector : IInstallationStateDetector
    {
        private static readonly Dictionary<DetectionInfoBase, InstallationState> Cache;
        private static readonly object SyncObject;

        static InstallationStateDetector()
        {
            Cache = new Dictionary<DetectionInfoBase, InstallationState>();
            SyncObject = new object();

            DetectionHelper = new InstallationDetectorHelper();
        }

        /// <summary>
        /// Replacing this helper does not clear the cache, so states already cached keep being
        /// returned.
        /// </summary>
        internal static InstallationDetectorHelper DetectionHelper { get; set; }
        
        public static void RefreshCache()
        {
            lock (SyncObject)
            {
                Cache.Clear();
            }
        }

        public InstallationState GetInstallationState(DetectionInfoBase detectionInfo)
        {
            // Null detection info means not installed and is never cached, since a Dictionary key
            // cannot be null.
            if (detectionInfo == null)
                return InstallationState.NotInstalled;

            // The lookup, the detection and the insert all run under one lock, so each key is
            // detected once between refreshes, and concurrent queries wait for each other's
            // detection.
            lock (SyncObject)
            {
                if (Cache.ContainsKey(detectionInfo))
                    return Cache[detectionInfo];

                var state = DetectionHelper.GetInstallationState(detectionInfo);
                Cache.Add(detectionInfo, state);
                return state;
            }
        }

        public InstallationState GetInstallationState(IDetectableComponent component)
        {
            return GetInstallationState(component.DetectionInfo);
        }
    }
}
