/*
 * Decides which links get a tracking code. Null or empty input yields an empty string and mailto
 * links come back unchanged. Any other URL that contains one of the listed host fragments is
 * passed to the inner processor, and the rest come back as given.
 */
using System;
using System.Linq;

namespace Telerik.CommonInstaller.Application.Services
{
    public class UrlProcessor : IUrlProcessor
    {
        private const string MailUriString = "mailto:";
        /// <summary>
        /// Default fragments used by the parameterless constructor.
        /// </summary>
        private static readonly string[] TelerikUrls = new[]
                                                       {
                                                           "telerik.com",
                                                           "cms-site.example"
                                                       };

        private readonly IUrlProcessor urlTrackingCodeProcessor;
        private readonly string[] urlsToProcess;

        public UrlProcessor()
            : this(new UrlTrackingCodeProcessor(), TelerikUrls)
        {
        }

        public UrlProcessor(IUrlProcessor urlTrackingCodeProcessor, string[] urlsToProcess)
        {
            this.urlTrackingCodeProcessor = urlTrackingCodeProcessor;
            this.urlsToProcess = urlsToProcess;
        }

        public string GetProcessedUrl(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return string.Empty;
            }

            if (url.StartsWith(MailUriString, StringComparison.InvariantCultureIgnoreCase))
            {
                return url;
            }

            // Case-insensitive substring match over the whole string, so a listed fragment inside
            // a path or query string also counts as a match.
            bool shouldProcessUrl = this.urlsToProcess.Any(telerikUrl => url.IndexOf(telerikUrl, StringComparison.InvariantCultureIgnoreCase) >= 0);
            return shouldProcessUrl ? this.urlTrackingCodeProcessor.GetProcessedUrl(url) : url;
        }
    }
}
