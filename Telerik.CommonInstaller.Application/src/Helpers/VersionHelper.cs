/*
 * Parses into System.Version without throwing. Any exception from the constructor gives false and
 * a null version: "2.1" succeeds, while "5", "abc" or null fail.
 */
using System;

namespace Telerik.CommonInstaller.Application.Helpers
{
    public class VersionHelper
    {
        public static bool TryParse(string versionAsString, out Version version)
        {
            version = null;
            try
            {
                version = new Version(versionAsString);
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
