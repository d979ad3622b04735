/*
 * Exposes the entry assembly's version, read once on first access and then cached in a static
 * field for the life of the process.
 */
using System;
using System.Reflection;
using Telerik.CommonInstaller.SystemWrappers;

namespace Telerik.CommonInstaller.Application.Helpers
{
    public class ApplicationVersionHelper
    {
        private static Version applicationVersion;

        public static Version ApplicationVersion
        {
            get
            {
                if (applicationVersion == null)
                {
                    applicationVersion = GetApplicationVersion();
                }
                return applicationVersion;
            }
        }

        private static Version GetApplicationVersion()
        {
            // The entry assembly is the started executable, so this is the host program's version.
            var name = Assembly.GetEntryAssembly().GetName();
            return name.Version;
        }
    }
}
