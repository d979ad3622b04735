/*
 * Opens a URL in a browser through a chain of fallbacks and reports total failure as a dialog
 * request through the shared message service. First UrlProcessor normalizes the URL and it is
 * handed to the shell. If that throws, the user's default browser is looked up in the registry and
 * launched with the raw URL. Failing that, Internet Explorer is started by name. False comes back
 * only when URL processing throws or every launch attempt throws.
 */
using System;
using System.Diagnostics;

using Telerik.CommonInstaller.SystemWrappers.Registry;
using Telerik.CommonInstaller.SystemWrappers.Registry.Interfaces;

namespace Telerik.CommonInstaller.Application.Services
{
    public class BrowserService
    {
        private const string UrlAssociationsRegistryKeyPath = @"Software\Microsoft\Windows\Shell\Associations\UrlAssociations\http\UserChoice";
        private const string DefaultBrowserPathRegistryKeyFormatString = @"SOFTWARE\Classes\{0}\shell\open\command";
        private static readonly string BrowserFailedToStartFormatString = @"Failed to start browser for url:" + Environment.NewLine + "{0}";

        private static readonly BrowserService BrowserServiceInstance = new BrowserService();

        private BrowserService()
        {
        }

        public static BrowserService Instance
        {
            get
            {
                return BrowserServiceInstance;
            }
        }

        public virtual bool TryOpenUrl(string url)
        {
            string processedUrl = string.Empty;

            try
            {
                UrlProcessor urlProcessor = new UrlProcessor();
                processedUrl = urlProcessor.GetProcessedUrl(url);
            }
            catch
            {
                this.RaiseBrowserFailedToStart(url);
                return false;
            }

            try
            {
                // Process.Start with only a URL relies on the shell's association for the link.
                Process.Start(processedUrl);
                return true;
            }
            catch
            {
                try
                {
                    RegistryOperator registryOperator = new RegistryOperator();
                    string browserProgId = this.GetDefaultBrowserProgId(registryOperator);
                    string browserPath = this.GetDefaultBrowserPath(browserProgId, registryOperator);

                    // This fallback and the next pass the original url, not the processed one.
                    Process.Start(browserPath, url);
                    return true;
                }
                catch
                {
                }
            }

            try
            {
                Process.Start("IExplore.exe", url);
                return true;
            }
            catch
            {
                this.RaiseBrowserFailedToStart(url);
                return false;
            }
        }

        /// <summary>
        /// Reads the ProgId chosen for http links from the current user's UrlAssociations
        /// UserChoice key.
        /// </summary>
        private string GetDefaultBrowserProgId(RegistryOperator registryOperator)
        {
            IRegistryKey userChoiceRegistryKey = registryOperator.OpenRegistryKey(RegistryRoot.CurrentUser, RegistryPlatform.x64_32Bit, UrlAssociationsRegistryKeyPath);
            string browserProgId = userChoiceRegistryKey.GetValue("ProgId") as string;

            return browserProgId;
        }

        /// <summary>
        /// Looks for the ProgId's open command under the current user's Software\Classes first,
        /// then under HKEY_CLASSES_ROOT.
        /// </summary>
        private string GetDefaultBrowserPath(string progId, RegistryOperator registryOperator)
        {
            string defaultBrowserPathRegistryKeyPath = string.Format(DefaultBrowserPathRegistryKeyFormatString, progId);
            IRegistryKey defaultBrowserPathRegistryKey = registryOperator.OpenRegistryKey(RegistryRoot.CurrentUser, RegistryPlatform.x64_32Bit, defaultBrowserPathRegistryKeyPath);

            if (defaultBrowserPathRegistryKey == null)
            {
                defaultBrowserPathRegistryKey = registryOperator.OpenRegistryKey(RegistryRoot.ClassesRoot, RegistryPlatform.x64_32Bit, defaultBrowserPathRegistryKeyPath);
            }

            // Takes the text between the first pair of double quotes in the key's default value.
            // For example, "C:\B\b.exe" --url "%1" yields C:\B\b.exe. An unquoted command leaves
            // no second element and throws, which TryOpenUrl catches.
            string defaultBrowserPath = ((string)defaultBrowserPathRegistryKey.GetValue(null)).Split('\"')[1];

            return defaultBrowserPath;
        }

        private void RaiseBrowserFailedToStart(string url)
        {
            MessageService.Instance.ShowDialog("Failed to start browser", string.Format(BrowserFailedToStartFormatString, url));
        }
    }
}
