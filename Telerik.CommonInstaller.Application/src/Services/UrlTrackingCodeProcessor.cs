/*
 * Adds a utm_source query parameter to a URL, using the GATrackingCode app setting or "tcp" when
 * that setting is absent.
 */
using System;
using System.Configuration;
using System.Web;

namespace Telerik.CommonInstaller.Application.Services
{
    public class UrlTrackingCodeProcessor : IUrlProcessor
    {
        private const string GATrackingTag = "utm_source";
        private const string GATrackingTagDefaultCode = "tcp";

        private readonly string trackingCode;

        public UrlTrackingCodeProcessor()
            : this(ConfigurationManager.AppSettings["GATrackingCode"])
        {
        }

        public UrlTrackingCodeProcessor(string trackingCode)
        {
            // Only a missing setting (null) falls back to the default code.
            this.trackingCode = trackingCode ?? GATrackingTagDefaultCode;
        }

        public string GetProcessedUrl(string url)
        {
            var uriBuilder = new UriBuilder(url);
            var query = HttpUtility.ParseQueryString(uriBuilder.Query);
            query.Set(GATrackingTag, this.trackingCode);
            uriBuilder.Query = query.ToString();

            return uriBuilder.Uri.AbsoluteUri;
        }
    }
}
