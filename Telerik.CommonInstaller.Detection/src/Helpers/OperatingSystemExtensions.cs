/*
 * Reads two facts about the running Windows system for OS-version rules: the service pack number,
 * parsed from the service pack text, and whether the machine is a workstation, read from the WMI
 * Win32_OperatingSystem class.
 */
using System;
using System.Management;

namespace Telerik.CommonInstaller.Detection.Helpers
{
    internal static class OperatingSystemExtensions
    {
        private const string ServicePackInfoPrefix = "Service Pack ";

        /// <summary>
        /// Returns 0 when the text is empty, lacks the prefix or has no number after it. Example:
        /// "Service Pack 2" gives Substring(12) = " 2", which int.TryParse accepts because leading
        /// whitespace is allowed, so the result is 2.
        /// </summary>
        public static int GetServicePackVersion(this OperatingSystem os)
        {
            var spVersion = 0;
            if (string.IsNullOrEmpty(os.ServicePack) || !os.ServicePack.StartsWith(ServicePackInfoPrefix) || !int.TryParse(os.ServicePack.Substring(ServicePackInfoPrefix.Length - 1), out spVersion))
            {
                return 0;
            }
            return spVersion;
        }

        /// <summary>
        /// Any failure, such as a WMI error, no instance or an unexpected property type, returns
        /// false with isWorkStation false. Only the first instance is read, and ProductType 1 means
        /// workstation.
        /// </summary>
        public static bool TryCheckIsWorkStation(this OperatingSystem os, out bool isWorkStation)
        {
            try
            {
                using (var managementClass = new ManagementClass("Win32_OperatingSystem"))
                {
                    using (var managementObjects = managementClass.GetInstances())
                    {
                        using (var enumerator = managementObjects.GetEnumerator())
                        {
                            if (!enumerator.MoveNext())
                            {
                                throw new InvalidOperationException("Failed to retrieve Win32_OperatingSystem instance.");
                            }

                            using (var managementObject = enumerator.Current)
                            {
                                var productType = (uint)managementObject.Properties["ProductType"].Value;
                                isWorkStation = productType == 1;
                            }
                        }
                    }
                }

                return true;
            }
            catch (Exception)
            {
                isWorkStation = false;
                return false;
            }
        }
    }
}
