/*
 * Answers install-state questions about the local machine: Windows Installer products, products
 * related by upgrade code, features, files with an optional minimum version, GAC assemblies, and
 * registry keys or values. Each check goes through an injected wrapper. The parameterless
 * constructor wires in the real registry, file system, Windows Installer and GAC implementations,
 * while other callers can pass their own. GUIDs are turned into braced strings before they reach
 * Windows Installer. Every Detect method wraps any failure in InstallationDetectorException and
 * keeps the original as the inner exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.CommonInstaller.MsiWrappers.WindowsInstaller;
using Telerik.CommonInstaller.SystemWrappers.FileSystem;
using Telerik.CommonInstaller.SystemWrappers.FileSystem.FileSystemBrowsers;
using Telerik.CommonInstaller.Detection.Helpers;
using Telerik.CommonInstaller.SystemWrappers.Registry;
using Telerik.CommonInstaller.SystemWrappers.Registry.Win32;
using Telerik.CommonInstaller.SystemWrappers.Registry.Interfaces;

namespace Telerik.CommonInstaller.Detection
{
    internal class InstallationDetector
    {
        private readonly IRegistryOperator registryOperator;
        private readonly IFileSystemOperator fileOperator;
        private readonly IWindowsInstallerDetector windowsInstallerDetector;
        private readonly GacSearcher gacSearcher;
        /// <summary>
        /// Guid format "B" yields the braced, hyphenated form
        /// {xxxxxxxx-xxxx-xxxx-xxxx-xxxxxxxxxxxx}, which every Windows Installer query here
        /// receives.
        /// </summary>
        private const string GuidFormatString = "B";

        internal InstallationDetector()
            : this(new Win32RegistryOperator(), new FileSystemOperator(), new WindowsInstaller(), new GacSearcher())
        { }

        /// <summary>
        /// None of the wrappers is checked for null, so a null one fails only when a method that
        /// uses it runs; inside the Detect methods that failure is wrapped in
        /// InstallationDetectorException.
        /// </summary>
        internal InstallationDetector(IRegistryOperator registryOperator, IFileSystemOperator fileOperator, IWindowsInstallerDetector microsoftInstaller, GacSearcher gacSearcher)
        {
            this.registryOperator = registryOperator;
            this.fileOperator = fileOperator;
            this.windowsInstallerDetector = microsoftInstaller;
            this.gacSearcher = gacSearcher;
        }

        /// <summary>
        /// Installed when at least one product sharing the upgrade code has a version at or above
        /// minimalVersion; with no related products Any is false and the result is NotInstalled.
        /// Example: versions 1.5 and 2.1 against a minimum of 2.0 give Installed, because 2.1 &gt;=
        /// 2.0.
        /// </summary>
        internal InstallationState DetectMinimalVersion(Guid upgradeCode, Version minimalVersion)
        {
            InstallationState result;

            try
            {
                var upgradeCodeString = upgradeCode.ToString(GuidFormatString);
                var products = windowsInstallerDetector.GetRelatedProducts(upgradeCodeString);
                var hasProducts = products.Any(p => p.ProductVersion >= minimalVersion);
                if (hasProducts)
                {
                    result = InstallationState.Installed;
                }
                else
                {
                    result = InstallationState.NotInstalled;
                }
            }
            catch (Exception ex)
            {
                throw new InstallationDetectorException("Minimal version product detection failed.", ex);
            }

            return result;
        }

        internal InstallationState DetectProduct(Guid productCode)
        {
            InstallationState result;

            try
            {
                var productCodeString = productCode.ToString(GuidFormatString);
                var product = windowsInstallerDetector.GetProduct(productCodeString);
                result = product.IsInstalled ? InstallationState.Installed : InstallationState.NotInstalled;
            }
            catch (Exception ex)
            {
                throw new InstallationDetectorException("Product detection failed.", ex);
            }

            return result;
        }

        /// <summary>
        /// Returns null when no product shares the upgrade code, otherwise the highest
        /// ProductVersion; for 1.2 and 2.0 the descending sort puts 2.0 first. The sequence is
        /// enumerated twice, once by Count and once by the sort.
        /// </summary>
        internal Version DetectLatestInstalled(Guid upgradeCode)
        {
            try
            {
                var upgradeCodeSting = upgradeCode.ToString(GuidFormatString);
                var products = windowsInstallerDetector.GetRelatedProducts(upgradeCodeSting);
                if (products.Count() == 0)
                {
                    return null;
                }

                var latestInstalled = products.OrderByDescending(x => x.ProductVersion).FirstOrDefault();
                return latestInstalled.ProductVersion;
            }
            catch (Exception ex)
            {
                throw new InstallationDetectorException("Latest product version detection failed.", ex);
            }
        }

        /// <summary>
        /// Asks Windows Installer for the feature's state within the given product and maps
        /// IsInstalled to the result.
        /// </summary>
        internal InstallationState DetectProductFeature(string featureId, Guid productCode)
        {
            InstallationState result;

            try
            {
                var productCodeString = productCode.ToString(GuidFormatString);
                var featureInstallation = windowsInstallerDetector.GetFeature(featureId, productCodeString);
                result = featureInstallation.IsInstalled ? InstallationState.Installed : InstallationState.NotInstalled;
            }
            catch (Exception ex)
            {
                throw new InstallationDetectorException("Feature detection failed.", ex);
            }

            return result;
        }

        /// <summary>
        /// A null or empty minimumVersion means the file only has to exist.
        /// </summary>
        internal InstallationState DetectFile(string filePath, string minimumVersion)
        {
            InstallationState result;

            try
            {
                // Expands %VAR% references so that paths such as %ProgramFiles%\... resolve before
                // the existence check.
                var expandedPath = Environment.ExpandEnvironmentVariables(filePath);
                if (!this.fileOperator.FileExists(expandedPath))
                {
                    result = InstallationState.NotInstalled;
                }
                else if (!string.IsNullOrEmpty(minimumVersion) && this.fileOperator.GetFileVersion(expandedPath) < new Version(minimumVersion))
                {
                    result = InstallationState.NotInstalled;
                }
                else
                {
                    result = InstallationState.Installed;
                }
            }
            catch (Exception ex)
            {
                throw new InstallationDetectorException("File detection failed.", ex);
            }

            return result;
        }

        /// <summary>
        /// Maps the GAC searcher's true or false for the given assembly name to Installed or
        /// NotInstalled.
        /// </summary>
        internal InstallationState DetectGacAssembly(System.Reflection.AssemblyName assemblyName)
        {
            InstallationState result;

            try
            {
                var isInstalled = gacSearcher.IsPresent(assemblyName);
                if (isInstalled)
                {
                    result = InstallationState.Installed;
                }
                else
                {
                    result = InstallationState.NotInstalled;
                }
            }
            catch (Exception ex)
            {
                throw new InstallationDetectorException("GAC detection failed.", ex);
            }

            return result;
        }

        /// <summary>
        /// Opens the key in the given hive and platform. A missing key, a missing value or a value
        /// whose text is empty all mean NotInstalled.
        /// </summary>
        internal InstallationState DetectRegistryValue(string subKeyName, string valueName, string expectedValue, RegistryRoot registryRoot, RegistryPlatform registryPlatform)
        {
            InstallationState result;

            try
            {
                var registryKey = registryOperator.OpenRegistryKey(registryRoot, registryPlatform, subKeyName);
                if (registryKey == null)
                {
                    result = InstallationState.NotInstalled;
                }
                else
                {
                    // Any value type is compared through ToString, so a DWORD 1 becomes "1", and a
                    // missing value becomes the empty string.
                    var value = (registryKey.GetValue(valueName) ?? string.Empty).ToString();
                    if (string.IsNullOrEmpty(value))
                    {
                        result = InstallationState.NotInstalled;
                    }
                    else if (string.IsNullOrEmpty(expectedValue))
                    {
                        // With no expected data, the value only has to exist with non-empty text.
                        result = InstallationState.Installed;
                    }
                    else if (string.Equals(value, expectedValue, StringComparison.InvariantCultureIgnoreCase))
                    {
                        // The comparison ignores case under the invariant culture, so "Yes"
                        // matches "yes".
                        result = InstallationState.Installed;
                    }
                    else
                    {
                        result = InstallationState.NotInstalled;
                    }
                }
            }
            catch (Exception ex)
            {
                throw new InstallationDetectorException("Registry detection failed.", ex);
            }

            return result;
        }

        /// <summary>
        /// Presence check only: the key existing under the chosen root and platform is enough.
        /// </summary>
        internal InstallationState DetectRegistryKey(string subKeyName, RegistryRoot registryRoot, RegistryPlatform registryPlatform)
        {
            InstallationState result;

            try
            {
                var registryKey = registryOperator.OpenRegistryKey(registryRoot, registryPlatform, subKeyName);
                if (registryKey == null)
                {
                    result = InstallationState.NotInstalled;
                }
                else
                {
                    result = InstallationState.Installed;
                }
            }
            catch (Exception ex)
            {
                throw new InstallationDetectorException("Registry detection failed.", ex);
            }

            return result;
        }

        /// <summary>
        /// Unlike the Detect methods this has no try/catch, so failures reach the caller unwrapped;
        /// ToArray materializes the related products.
        /// </summary>
        internal IList<ProductInstallation> GetRelatedInstallers(Guid upgradeCode)
        {
            return windowsInstallerDetector.GetRelatedProducts(upgradeCode.ToString(GuidFormatString)).ToArray();
        }
    }
}
