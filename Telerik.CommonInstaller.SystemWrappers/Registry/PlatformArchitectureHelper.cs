using System;

namespace Telerik.CommonInstaller.SystemWrappers.Registry
{
    /// <summary>
    /// Tells whether the operating system is 64-bit, which decides the registry views it has.
    /// </summary>
    public static class PlatformArchitectureHelper
    {
        public static bool Is64Bit
        {
            get { return Environment.Is64BitOperatingSystem; }
        }
    }
}
