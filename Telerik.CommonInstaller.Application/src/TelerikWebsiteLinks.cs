/*
 * Holds one shared table of named links, each preset to a page of the vendor website, and exposes
 * each link through a read-only property. AddCustomLinks may replace entries. Because the instance
 * is shared, a replacement is seen by every later reader and stays until it is replaced again.
 */
using System.Collections.Generic;

namespace Telerik.CommonInstaller.Application
{
    /// <summary>
    /// The vendor website pages the installer opens. Each link has a default on the website; a
    /// collection overrides one by giving its name, such as "DemosUrl", in its additional info.
    /// </summary>
    public class TelerikWebsiteLinks
    {
        /// <summary>
        /// Each page path is appended to this base by plain concatenation, so the base must end
        /// with a slash.
        /// </summary>
        private const string WebsiteUrl = "https://www.vendor.example/";

        private static readonly TelerikWebsiteLinks instance = new TelerikWebsiteLinks();

        /// <summary>
        /// The keys match the property names and are compared case-sensitively, so an override must
        /// spell the name exactly.
        /// </summary>
        private readonly Dictionary<string, string> links = new Dictionary<string, string>
        {
            { "RenewProductUri", WebsiteUrl + "account/renew" },
            { "DefaultPurchaseUri", WebsiteUrl + "purchase" },
            { "SitefinityPurchaseUri", WebsiteUrl + "purchase/sitefinity" },
            { "DemosUrl", WebsiteUrl + "demos" },
            { "DocumentationUrl", WebsiteUrl + "documentation" },
            { "AvailableSupportListUrl", WebsiteUrl + "support" },
            { "OfflineInstallersUri", WebsiteUrl + "account/downloads" },
            { "BaseInstallUrl", WebsiteUrl + "download/thank-you" },
            { "PrivacyPolicyUri", WebsiteUrl + "privacy-policy" },
            { "ForgotEmailOrPasswordUri", WebsiteUrl + "login/forgot-password" },
            { "SupportUri", WebsiteUrl + "contact" },
            { "LicenseAgreementUrl", WebsiteUrl + "license-agreement" },
        };

        public static TelerikWebsiteLinks Instance
        {
            get { return instance; }
        }

        public string RenewProductUri
        {
            // The key is always present, because the table starts with all twelve keys and
            // AddCustomLinks only overwrites keys that already exist.
            get { return this.links["RenewProductUri"]; }
        }

        public string DefaultPurchaseUri
        {
            get { return this.links["DefaultPurchaseUri"]; }
        }

        public string SitefinityPurchaseUri
        {
            get { return this.links["SitefinityPurchaseUri"]; }
        }

        public string DemosUrl
        {
            get { return this.links["DemosUrl"]; }
        }

        public string DocumentationUrl
        {
            get { return this.links["DocumentationUrl"]; }
        }

        public string AvailableSupportListUrl
        {
            get { return this.links["AvailableSupportListUrl"]; }
        }

        public string OfflineInstallersUri
        {
            get { return this.links["OfflineInstallersUri"]; }
        }

        /// <summary>
        /// The thank-you page opened when an installation finishes.
        /// </summary>
        public string BaseInstallUrl
        {
            get { return this.links["BaseInstallUrl"]; }
        }

        public string PrivacyPolicyUri
        {
            get { return this.links["PrivacyPolicyUri"]; }
        }

        public string ForgotEmailOrPasswordUri
        {
            get { return this.links["ForgotEmailOrPasswordUri"]; }
        }

        public string SupportUri
        {
            get { return this.links["SupportUri"]; }
        }

        public string LicenseAgreementUrl
        {
            get { return this.links["LicenseAgreementUrl"]; }
        }

        /// <summary>
        /// Entries whose key names no link are ignored.
        /// </summary>
        public void AddCustomLinks(IDictionary<string, string> customLinks)
        {
            foreach (var customLink in customLinks)
            {
                // Example: { "DemosUrl": "x", "Other": "y", "SupportUri": "" } replaces only
                // DemosUrl, because the unknown key and the empty value leave their entries as
                // they were. A later call overrides an earlier one for the same key.
                if (this.links.ContainsKey(customLink.Key) && !string.IsNullOrEmpty(customLink.Value))
                {
                    this.links[customLink.Key] = customLink.Value;
                }
            }
        }
    }
}
