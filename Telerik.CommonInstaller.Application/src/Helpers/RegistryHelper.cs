using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32;

namespace Telerik.CommonInstaller.Application.Helpers
{
    // This class uses native Windows Registry methods using DLL imports. This class is needed to provide a reliable method for getting the instance names of all local SQL Servers,
    // including the ones accessible from a 32-bit process on 64-bit systems. Use this class wisely - .NET's wrappers provide a better API and should be used preferably when the requirement
    // is only to access the registry of the local machine since they prevent some low-level errors and leaks.
    internal class RegistryHelper
    {
        #region -- Constants --

        /// <summary>SAM flag - Allow access to 64-bit registry on both 32 and 64-bit systems.</summary>
        private const int KEY_WOW64_64KEY = 0x0100;

        /// <summary>SAM flag - Allow access to 32-bit registry on both 32 and 64-bit systems.</summary>
        private const int KEY_WOW64_32KEY = 0x0200;

        /// <summary>SAM flag - Access flag only allowing enumeration of values.</summary>
        private const int KEY_READ = 0x00020019;
               
        /// <summary>Win32 error code returned when a value from the registry was read successfully but the value's length is larger than the expected.</summary>
        private const int ERROR_MORE_DATA = 0xea;

        /// <summary>Win32 error code returned when a value enumeration operation has reached the end of the values. This is a success code, and not an actual error one.</summary>
        private const int ERROR_NO_MORE_ITEMS = 0x103;

        #endregion

        /// <summary>
        /// The hive is passed as the RegistryHive enum value, which equals the native predefined
        /// handle. For example, LocalMachine is 0x80000002.
        /// </summary>
        [DllImport("advapi32.dll", EntryPoint = "RegOpenKeyEx")]
        private static extern int RegOpenKeyEx(RegistryHive hKey, [MarshalAs(UnmanagedType.VBByRefStr)] ref string subKey, int options, int sam, out IntPtr phkResult);

        /// <summary>
        /// Only the value name is requested. The type and data pointers are zero, so value data is
        /// never read.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern UInt32 RegEnumValue(IntPtr hKey, UInt32 dwIndex, StringBuilder lpValueName, ref Int32 lpcValueName, IntPtr lpReserved, IntPtr lpType, IntPtr lpData, IntPtr lpcbData);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern int RegCloseKey(IntPtr hKey);

        /// <summary>
        /// Gets the value names that are present in a given registry key for a given registry hive.
        /// </summary>
        /// <param name="keyPath">The full path of the parent key of the values that should be enumerated. For example "HKEY_LOCAL_MACHINE\Software"</param>
        /// <param name="samflag">The sam flags to use while opening the registry key whose values will be enumerated.</param>
        /// <returns>The value names that are present in all the registry hives of the given registry key.</returns>
        public static IList<string> GetValueNamesInHive(string keyPath, int samflag)
        {
            var valueNames = new List<string>();
            IntPtr hKey;
            // keyPath is opened relative to HKEY_LOCAL_MACHINE. The hive is fixed here, and the
            // 32/64-bit view comes from samflag.
            int result = RegOpenKeyEx(RegistryHive.LocalMachine, ref keyPath, 0, samflag, out hKey);
            // Any nonzero result, such as a missing key or denied access, gives an empty list.
            if (result != 0)
            {
                return valueNames; // Key does not exist, return.
            }

            UInt32 index = 0; // Start sub key enumeration at 0
            // StringBuilder starts at its default capacity of 16. It grows on ERROR_MORE_DATA, for
            // example 16, then 32, then 64.
            var valueName = new StringBuilder(); // Value name buffer
            UInt32 status = 0;
            // Any other status ends the loop and returns the names gathered so far.
            while (status == 0 || status == ERROR_MORE_DATA)
            { // Loop until we reach the end (or have a actual error other than ERROR_MORE_DATA)
                int valueNameBufferSize = valueName.Capacity;
                status = RegEnumValue(hKey, index, valueName, ref valueNameBufferSize, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);

                switch (status)
                {
                    case 0: // Reading the value succeeded.
                        // The index only advances on success, so after the buffer grows the same
                        // value is retried.
                        index++;
                        valueNames.Add(valueName.ToString()); // Add the name to our list
                        break;

                    case ERROR_MORE_DATA: // Value name is larger than our buffer - double the buffer size.
                        valueNameBufferSize *= 2; // Double the buffer size
                        valueName.Capacity = valueNameBufferSize; // Set the buffer capacity.
                        break;

                    case ERROR_NO_MORE_ITEMS: // We've reached the end of the values in the key.
                        break;
                }

                if (status == ERROR_NO_MORE_ITEMS)
                {
                    break;
                }
            }

            // This is reached only after a successful open. The early return above has no handle
            // to close.
            RegCloseKey(hKey);
            return valueNames;
        }

        /// <summary>
        /// Gets the value names that are present in all registry hives (regular and Wow64) of a given registry key.
        /// </summary>
        /// <param name="keyPath">The full path of the parent key of the values that should be enumerated. For example "HKEY_LOCAL_MACHINE\Software"</param>
        /// <returns>The value names that are present in all the registry hives of the given registry key.</returns>
        public static string[] GetCombinedValueNames(string keyPath)
        {
            var results = new List<string>();
            // The 64-bit and 32-bit views are read separately. Names present in both views appear
            // once, with 64-bit names first.
            results.AddRange(RegistryHelper.GetValueNamesInHive(keyPath, RegistryHelper.KEY_READ | RegistryHelper.KEY_WOW64_64KEY));
            results.AddRange(RegistryHelper.GetValueNamesInHive(keyPath, RegistryHelper.KEY_READ | RegistryHelper.KEY_WOW64_32KEY));
            return results.Distinct().ToArray();
        }

        /// <summary>
        /// The hive a registry detection reads; MSI products are registered under the local machine.
        /// </summary>
        public static SystemWrappers.Registry.RegistryRoot ConvertToRegistryRoot(DataModels.Detection.RegistryType registryType)
        {
            switch (registryType)
            {
                case DataModels.Detection.RegistryType.CurrentUser:
                    return SystemWrappers.Registry.RegistryRoot.CurrentUser;
                case DataModels.Detection.RegistryType.LocalMachine:
                case DataModels.Detection.RegistryType.MSI:
                    return SystemWrappers.Registry.RegistryRoot.LocalMachine;
                default:
                    throw new ArgumentOutOfRangeException("registryType");
            }
        }

        public static SystemWrappers.Registry.RegistryPlatform ConvertToRegistryPlatform(DataModels.Detection.RegistryPlatform registryPlatform)
        {
            return registryPlatform == DataModels.Detection.RegistryPlatform.X64 ? SystemWrappers.Registry.RegistryPlatform.x64 : SystemWrappers.Registry.RegistryPlatform.x86;
        }
    }
}
