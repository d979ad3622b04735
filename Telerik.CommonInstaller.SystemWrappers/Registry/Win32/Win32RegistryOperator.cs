/*
 * Turns the installer's hive and view enums into a .NET base key, then opens or creates the sub
 * key under it. Each call opens its own base key, wraps the sub key in a Win32RegistryKey and
 * closes the base key before returning.
 */
using System;
using Microsoft.Win32;
using Telerik.CommonInstaller.SystemWrappers.Registry.Interfaces;

namespace Telerik.CommonInstaller.SystemWrappers.Registry.Win32
{
    /// <summary>
    /// Opens keys of the Windows registry, choosing the 32-bit or 64-bit view by the platform.
    /// </summary>
    public class Win32RegistryOperator : IRegistryOperator
    {
        public IRegistryKey OpenRegistryKey(RegistryRoot registryRoot, RegistryPlatform registryPlatform, string subKeyName)
        {
            // The sub key has its own handle, so it stays usable after the base key is disposed
            // here.
            using (var baseKey = OpenBaseKey(registryRoot, registryPlatform))
            {
                // Opens read-only. A missing key gives null instead of an exception.
                var key = baseKey.OpenSubKey(subKeyName, false);
                return key == null ? null : new Win32RegistryKey(key);
            }
        }

        public IRegistryKey CreateRegistryKey(RegistryRoot registryRoot, RegistryPlatform registryPlatform, string subKeyName)
        {
            using (var baseKey = OpenBaseKey(registryRoot, registryPlatform))
            {
                // Opens the key writable and creates any missing keys along the path.
                return new Win32RegistryKey(baseKey.CreateSubKey(subKeyName));
            }
        }

        private static RegistryKey OpenBaseKey(RegistryRoot registryRoot, RegistryPlatform registryPlatform)
        {
            RegistryHive hive;
            switch (registryRoot)
            {
                // The upper-case aliases share these values, so they reach the same cases.
                case RegistryRoot.ClassesRoot:
                    hive = RegistryHive.ClassesRoot;
                    break;
                case RegistryRoot.CurrentUser:
                    hive = RegistryHive.CurrentUser;
                    break;
                case RegistryRoot.LocalMachine:
                    hive = RegistryHive.LocalMachine;
                    break;
                default:
                    // Reached only by a value cast from outside the enum.
                    throw new ArgumentOutOfRangeException("registryRoot");
            }

            RegistryView view;
            switch (registryPlatform)
            {
                // Every 32-bit alias equals x86 and lands here.
                case RegistryPlatform.x86:
                    view = RegistryView.Registry32;
                    break;
                case RegistryPlatform.x64:
                    view = RegistryView.Registry64;
                    break;
                default:
                    // Reached only by a value outside the enum. The default view follows the
                    // bitness of the running process.
                    view = RegistryView.Default;
                    break;
            }

            // On a 32-bit system a request for the 64-bit view returns the 32-bit view.
            return RegistryKey.OpenBaseKey(hive, view);
        }
    }
}
