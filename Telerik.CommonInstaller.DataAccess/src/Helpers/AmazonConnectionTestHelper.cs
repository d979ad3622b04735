/*
 * Probes whether a configured storage test endpoint answers a web request and caches the yes/no
 * answer per helper instance. CanAccessAmazon runs the probe only on its first read, and
 * TestConnection sends one request with a 30-second timeout, reporting false on any WebException.
 */
using System.Configuration;
using System.IO;
using System.Net;

namespace Telerik.CommonInstaller.DataAccess.Helpers
{
    internal class AmazonConnectionTestHelper
    {
        // The probe address is the storage_test_endpoint setting of the embedded
        // ProductVersionService.config.
        private static readonly string amazonTestUrl = ((AppSettingsSection)ProductVersionServiceConfigReader.LoadConfiguration().GetSection("appSettings")).Settings["storage_test_endpoint"].Value;
        private bool canAccessAmazon;
        private bool canAccessAmazonInitialized;

        public bool CanAccessAmazon
        {
            get
            {
                // The flag is set before the probe runs, so a probe that throws is not repeated on
                // later reads and the cached answer stays false.
                if (!this.canAccessAmazonInitialized)
                {
                    this.canAccessAmazonInitialized = true;
                    this.canAccessAmazon = this.CheckCanAccessAmazon();
                }
                return this.canAccessAmazon;
            }
        }

        private static bool TestConnection(string testUrl)
        {
            WebRequest webRequest = WebRequest.Create(testUrl);
            // 30000 ms is 30 seconds, so GetResponse can block that long before the timeout
            // surfaces as a WebException and the method returns false.
            webRequest.Timeout = 30000;
            try
            {
                if (webRequest.GetResponse() != null)
                {
                    return true;
                }
            }
            catch (WebException)
            {
            }
            return false;
        }

        private bool CheckCanAccessAmazon()
        {
            return TestConnection(amazonTestUrl);
        }
    }
}
