/*
 * Holds two process-wide resource pools, one for downloads and one for installations, each created
 * with a quota of one and shared through static getters.
 */
using Telerik.OperationFramework.ResourceOperation;

namespace Telerik.CommonInstaller.Operations
{
    internal static class ResourcePools
    {
        public static ResourcePool DownloadResourcePool
        {
            get
            {
                return ResourcePools.downloadResourcePool;
            }
        }

        public static ResourcePool InstallationResourcePool
        {
            get
            {
                return ResourcePools.installationResourcePool;
            }
        }

        /// <summary>
        /// These initializers can use the constants declared below them because const values are
        /// fixed at compile time and do not depend on field order.
        /// </summary>
        private static ResourcePool downloadResourcePool = new ResourcePool(downloadQuota);
        private static ResourcePool installationResourcePool = new ResourcePool(installationQuota);
        /// <summary>
        /// Each quota is passed to its pool's constructor.
        /// </summary>
        private const int downloadQuota = 1;
        private const int installationQuota = 1;
    }
}
