/*
 * Builds the redirect URL shown after an installation by turning a product list into a query
 * string, encrypting it and appending it as a single p parameter. The public BuildUrl validates
 * the base URL and reads the tracking code from the ThankYouPagesSource app setting. It then hands
 * off to the internal overload, which calls GetAdditionalParameters and then EncryptParameter. If
 * encryption fails, the base URL comes back unchanged with no query.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using Telerik.CommonInstaller.Application.DataModel;
using ProductTrackingUrlCryptor;

namespace Telerik.CommonInstaller.Application.Helpers
{
    /// <summary>
    /// Class responsible for building the urls to which the user should be redirected to after an installation
    /// </summary>
    public static class InstallFinishedUrlBuilder
    {
        private const string ThankYouPagesSourceSettingId = "ThankYouPagesSource";

        /// <summary>
        /// Delimits the items inside each field so that one field carries every product, e.g. codes
        /// A and B become A^.,B.
        /// </summary>
        private static readonly string Separator = "^.,";

        /// <summary>
        /// One entry of the product list; ProductCode, Version and License each feed a separate
        /// field of the query string.
        /// </summary>
        public class ProductVersion
        {
            public string ProductCode { get; set; }

            public string Version { get; set; }

            public LicenseType License { get; set; }
        }

        /// <summary>
        /// Builds the url.
        /// </summary>
        /// <param name="baseUrl">The base URL.</param>
        /// <param name="productVersions">The licensed products list.</param>
        /// <param name="clientId">The client identifier.</param>
        /// <returns></returns>
        public static string BuildUrl(string baseUrl, IList<ProductVersion> productVersions, int? clientId)
        {
            if (string.IsNullOrEmpty(baseUrl))
            {
                throw new ArgumentException("Base url shoul not be null or empty.");
            }

            // A missing app setting gives null, which string.Format renders as empty, producing
            // cfg= with no value.
            return BuildUrl(baseUrl, productVersions, ConfigurationManager.AppSettings[ThankYouPagesSourceSettingId], clientId);
        }

        internal static string BuildUrl(string urlToAppend, IList<ProductVersion> productVersions, string trackingCode, int? clientId)
        {
            var additionalArguments = GetAdditionalParameters(productVersions, trackingCode, clientId);
            var encryptedAdditionalParameters = EncryptParameter(additionalArguments);

            var url = urlToAppend;
            // An empty result means EncryptParameter failed, so the base URL is returned without a
            // ?p= suffix.
            if (!string.IsNullOrEmpty(encryptedAdditionalParameters))
            {
                url = string.Format("{0}?p={1}", urlToAppend, encryptedAdditionalParameters);
            }

            return url;
        }

        internal static string GetAdditionalParameters(IList<ProductVersion> productVersions, string trackingCode, int? clientId)
        {
            // All three joins walk the same list, keeping codes, versions and license codes
            // aligned by index. An empty list gives "code=&version=&lt=".
            var productCodes = string.Join(Separator, productVersions.Select(p => p.ProductCode).ToArray());
            var productVersionsString = string.Join(Separator, productVersions.Select(p => p.Version).ToArray());
            // GetLicenseTypeCode throws for unknown values outside any try block, so a bad license
            // type makes the whole build throw instead of falling back to the base URL.
            var licenseTypeCodes = string.Join(Separator, productVersions.Select(p => GetLicenseTypeCode(p.License)).ToArray());

            var parameters = string.Format("code={0}&version={1}&lt={2}&cfg={3}", productCodes, productVersionsString, licenseTypeCodes, trackingCode);
            // Example: two products with clientId 42 give
            // "code=A^.,B&version=1^.,2&lt=1^.,2&cfg=X&a=42"; without clientId the "&a=" part is
            // omitted.
            return clientId.HasValue ? string.Format("{0}&a={1}", parameters, clientId) : parameters;
        }

        /// <summary>
        /// Maps Trial, Purchase and Free to 1, 2 and 3; any other value throws
        /// InvalidOperationException.
        /// </summary>
        private static string GetLicenseTypeCode(LicenseType licenseType)
        {
            switch (licenseType)
            {
                case LicenseType.Trial:
                    return "1";

                case LicenseType.Purchase:
                    return "2";

                case LicenseType.Free:
                    return "3";

                default:
                    throw new System.InvalidOperationException();
            }
        }

        private static string EncryptParameter(string parameter)
        {
            try
            {
                var cryptor = new ProductTrackingUrlCryptor.TelerikCryptor();
                var encryptedValue = cryptor.Encrypt(parameter, true);
                return encryptedValue;
            }
            catch
            {
                // Any failure from the cryptor is swallowed and reported as an empty string, which
                // BuildUrl treats as having no parameters.
                return string.Empty;
            }
        }
    }
}
