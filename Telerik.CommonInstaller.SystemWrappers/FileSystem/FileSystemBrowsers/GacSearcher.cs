/*
 * Decides whether an assembly is installed in any global assembly cache by looking for its folder
 * on disk, without loading it. IsPresent walks the cache roots that GetCacheRoots yields and, in
 * each one that has a folder with the assembly's simple name, tests every version folder with
 * Matches. It returns at the first match, and because the roots are yielded lazily, any roots
 * after that are never built. No state is shared between calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Telerik.CommonInstaller.SystemWrappers.FileSystem.FileSystemBrowsers
{
    /// <summary>
    /// Looks for an assembly in the global assembly cache folders: both .NET Framework caches on
    /// Windows, and Mono's cache beside the running framework.
    /// </summary>
    public class GacSearcher
    {
        /// <summary>
        /// The assembly's folder holds one folder per version, named
        /// [v4.0_]version_culture_publicKeyToken, e.g. v4.0_4.0.0.0__b77a5c561934e089. Parts the
        /// name leaves out (version, culture, token) match any folder.
        /// </summary>
        public virtual bool IsPresent(AssemblyName assemblyName)
        {
            // Roots that do not exist are skipped by the Directory.Exists check below, so one list
            // of candidate roots serves both Windows and Mono.
            foreach (var root in GetCacheRoots())
            {
                var assemblyDirectory = Path.Combine(root, assemblyName.Name);
                if (Directory.Exists(assemblyDirectory) &&
                    Directory.GetDirectories(assemblyDirectory).Any(d => Matches(Path.GetFileName(d), assemblyName)))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Yields roots in order. For each of the MSIL, 32-bit and 64-bit caches it yields the
        /// newer framework folder before the older one, then the older framework's plain GAC
        /// folder, and last the Mono cache.
        /// </summary>
        private static IEnumerable<string> GetCacheRoots()
        {
            var windowsDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Windows);
            // An empty Windows folder path leaves only the Mono root.
            if (!string.IsNullOrEmpty(windowsDirectory))
            {
                foreach (var cache in new[] { "GAC_MSIL", "GAC_32", "GAC_64" })
                {
                    yield return Path.Combine(windowsDirectory, "Microsoft.NET", "assembly", cache);
                    yield return Path.Combine(windowsDirectory, "assembly", cache);
                }

                yield return Path.Combine(windowsDirectory, "assembly", "GAC");
            }

            // The Mono cache sits one level above the folder of the assembly that defines object.
            yield return Path.Combine(Path.GetDirectoryName(typeof(object).Assembly.Location), "..", "gac");
        }

        private static bool Matches(string folderName, AssemblyName assemblyName)
        {
            var parts = folderName.Split('_');
            if (parts.Length < 3)
            {
                return false;
            }

            var version = parts[parts.Length - 3];
            var culture = parts[parts.Length - 2];
            var token = parts[parts.Length - 1];

            // Version.ToString prints only the components that are set, and the result must equal
            // the folder's text exactly.
            if (assemblyName.Version != null && version != assemblyName.Version.ToString())
            {
                return false;
            }

            // The invariant culture's name is empty, so it matches the empty culture part of a
            // neutral assembly.
            if (assemblyName.CultureInfo != null && !string.Equals(culture, assemblyName.CultureInfo.Name, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            var expectedToken = assemblyName.GetPublicKeyToken();
            // The token bytes are turned into two-digit hex and compared ignoring case. An empty
            // token is treated like no token.
            if (expectedToken != null && expectedToken.Length > 0 &&
                !string.Equals(token, string.Concat(expectedToken.Select(b => b.ToString("x2"))), StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            return true;
        }
    }
}
