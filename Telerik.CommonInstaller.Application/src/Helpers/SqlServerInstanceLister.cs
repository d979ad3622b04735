using System.Collections.Generic;
using System.Linq;
using Telerik.CommonInstaller.SystemWrappers.Registry;
using Telerik.CommonInstaller.SystemWrappers.Registry.Interfaces;
using Telerik.CommonInstaller.SystemWrappers.Registry.Win32;

namespace Telerik.CommonInstaller.Application.Helpers
{
    /// <summary>
    /// Static class with methods for getting all local SQL Server instances.
    /// </summary>
    public static class SqlServerInstanceLister
    {
        #region Fields

        /// <summary>String we want to present to the user when pointing to local SQL Server.</summary>
        public const string LocalMachineName = "(local)";

        /// <summary>The format pattern of a SQL Server instance name.</summary>
        public const string SqlServerInstanceNameFormatString = "{0}\\{1}";

        /// <summary>Registry key where SQL Server instance IDs are stored.</summary>
        private const string InstancesRegistryKey = @"SOFTWARE\Microsoft\Microsoft SQL Server\Instance Names\SQL";

        /// <summary>Registry key where SQL Server instance information is stored.</summary>
        private const string InstanceSpecificRegistryKey = "SOFTWARE\\Microsoft\\Microsoft SQL Server\\{0}\\Setup";

        /// <summary>Registry operator for quickly getting registry values.</summary>
        private static readonly IRegistryOperator RegistryOperator = new Win32RegistryOperator();

        #endregion
        #region Public methods

        /// <summary>
        /// Gets the available SQL Server instance IDs on the current machine.
        /// </summary>
        /// <param name="formatInstanceNames">Whether to format the results in a friendly way.</param>
        /// <returns>The available SQL Server instances on the current machine.</returns>
        public static IList<string> GetLocalInstances(bool formatInstanceNames = true)
        {
            // Using native code for compatibility with 32-bit processes on 64-bit systems

            var result = RegistryHelper.GetCombinedValueNames(InstancesRegistryKey);
            // For example, "MSSQLSERVER" becomes "(local)" and "SQLEXPRESS" becomes
            // "(local)\SQLEXPRESS".
            if (formatInstanceNames)
            {
                return
                    result.Select(i => FormatInstanceName(i))
                          .ToArray();
            }

            // These are the raw registry value names, which are the instance names.
            return result;
        }

        /// <summary>
        /// Formats a SQL Server instance name as a local SQL Server instance.
        /// </summary>
        /// <param name="instanceName">An instance name.</param>
        /// <returns>The formatted local SQL Server instance name.</returns>
        public static string FormatInstanceName(string instanceName)
        {
            string result = null;
            // An empty name or MSSQLSERVER is addressed as the machine alone, with no instance
            // suffix.
            if (string.IsNullOrEmpty(instanceName) || instanceName.Equals("MSSQLSERVER", System.StringComparison.OrdinalIgnoreCase))
            {
                result = SqlServerInstanceLister.LocalMachineName;
            }
            else
            {
                result = string.Format(
                      SqlServerInstanceLister.SqlServerInstanceNameFormatString,
                      SqlServerInstanceLister.LocalMachineName,
                      instanceName);
            }
            return result;
        }

        /// <summary>
        /// Gets all SQL Server instance IDs locally, including both 32-bit and 64-bit Registry hives.
        /// </summary>
        /// <param name="minimumVersion">The minimum version of SQL Server instances to search for.</param>
        /// <returns>A list of SQL Server instance IDs locally.</returns>
        public static IList<string> GetLocalInstances(System.Version minimumVersion)
        {
            // The 32-bit view's results come first. Distinct removes instances listed in both
            // views.
            List<string> results = new List<string>();
            results.AddRange(SqlServerInstanceLister.GetLocalInstances(RegistryPlatform.x32, minimumVersion));
            results.AddRange(SqlServerInstanceLister.GetLocalInstances(RegistryPlatform.x64, minimumVersion));

            return results.Distinct().ToList();
        }

        /// <summary>
        /// Gets all SQL Server instance IDs locally, for the given registry hive.
        /// </summary>
        /// <remarks>
        /// This method uses .NET wrappers for regular registry access.
        /// </remarks>
        /// <param name="platform">The registry platform to get sql instance on.</param>
        /// <param name="minimumVersion">The minimum version of SQL Server instances to search for.</param>
        /// <returns>A list of SQL Server instance IDs locally.</returns>
        public static IList<string> GetLocalInstances(RegistryPlatform platform, System.Version minimumVersion)
        {
            IList<string> results = new List<string>();
            // The key opened in this view only gates the loop. Names come from both views through
            // GetLocalInstances(false).
            var instancesRegKey = SqlServerInstanceLister.RegistryOperator.OpenRegistryKey(RegistryRoot.LocalMachine, platform, InstancesRegistryKey);
            if (instancesRegKey == null)
            {
                return results;
            }

            foreach (var instanceName in GetLocalInstances(formatInstanceNames: false))
            {
                // The value data is the instance ID used in the Setup key path. It is null when
                // this view has no such value.
                var instanceId = instancesRegKey.GetValue(instanceName) as string;
                var version = GetInstanceVersion(instanceId);
                // Instances without a readable version, or below the minimum, are skipped.
                if(version == null || version < minimumVersion)
                {
                    continue;
                }

                if (string.IsNullOrEmpty(instanceName) || instanceName.Equals("MSSQLSERVER", System.StringComparison.OrdinalIgnoreCase))
                {
                    results.Add(SqlServerInstanceLister.LocalMachineName);
                }
                else
                {
                    results.Add(SqlServerInstanceLister.FormatInstanceName(instanceName));
                }
            }

            return results;
        }

        /// <summary>
        /// Gets the version number of a given SQL Server instance.
        /// </summary>
        /// <param name="instanceId">The ID of a SQL Server instance.</param>
        /// <returns>The version number of the given instance.</returns>
        public static System.Version GetInstanceVersion(string instanceId)
        {
            // The Setup key is read from the 64-bit view, falling back to the 32-bit view when it
            // is absent there, whatever view the instance name came from.
            var registryKey = SqlServerInstanceLister.RegistryOperator.OpenRegistryKey(RegistryRoot.LocalMachine, RegistryPlatform.x64, string.Format(InstanceSpecificRegistryKey, instanceId))
                ?? SqlServerInstanceLister.RegistryOperator.OpenRegistryKey(RegistryRoot.LocalMachine, RegistryPlatform.x32, string.Format(InstanceSpecificRegistryKey, instanceId));
            if (registryKey == null)
            {
                return null;
            }

            var registryValue = registryKey.GetValue("Version") as string;
            if (string.IsNullOrEmpty(registryValue))
            {
                return null;
            }

            // A version string that is not dotted numbers throws here instead of returning null.
            return new System.Version(registryValue);
        }

        #endregion
    }
}
