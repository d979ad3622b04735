/*
 * Passes value reads and writes straight to one open .NET registry key.
 */
using Microsoft.Win32;
using Telerik.CommonInstaller.SystemWrappers.Registry.Interfaces;

namespace Telerik.CommonInstaller.SystemWrappers.Registry.Win32
{
    /// <summary>
    /// An open Windows registry key.
    /// </summary>
    internal class Win32RegistryKey : IRegistryKey
    {
        /// <summary>
        /// Created by Win32RegistryOperator. The key can be read-only or writable depending on
        /// whether it was opened or created.
        /// </summary>
        private readonly RegistryKey key;

        public Win32RegistryKey(RegistryKey key)
        {
            this.key = key;
        }

        public object GetValue(string valueName)
        {
            return this.key.GetValue(valueName);
        }

        public void SetValue(string valueName, object value)
        {
            // The registry value kind follows the value's .NET type. Writing through a key opened
            // read-only throws.
            this.key.SetValue(valueName, value);
        }
    }
}
