/*
 * Decides which product codes go through the new download system, and classifies installer
 * collection codes. Initialize scans the products for the NewDownloadSystem tag and stores the
 * matching codes in a static array shared by all callers. ShouldUseNewDownloads then checks a code
 * against that array, so Initialize must run first. The two collection checks compare a code with
 * the fixed identifiers ULTIMATE and SF, ignoring case.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using Telerik.CommonInstaller.DataModels;

namespace Telerik.CommonInstaller.DataAccess
{
    public static class DownloadsConfiguration
    {
        public const string NewDownloadSystemTag = "NewDownloadSystem";
        
        private const string ControlPanelProductCode = "CP";
        private const string DevCraftUltimateCollectionCodeId = "ULTIMATE";
        private const string SitefinityCollectionCodeId = "SF";

        /// <summary>
        /// Shared static state: it is null until Initialize runs, and each later call replaces it
        /// as a whole.
        /// </summary>
        public static string[] NewDownloadsProductCodes { get; private set; }

        public static bool CheckIsDevCraftCollection(string collectionCode)
        {
            return DevCraftUltimateCollectionCodeId.Equals(collectionCode, StringComparison.InvariantCultureIgnoreCase);
        }

        public static bool CheckIsSitefinityCollection(string collectionCode)
        {
            return SitefinityCollectionCodeId.Equals(collectionCode, StringComparison.InvariantCultureIgnoreCase);
        }

        public static void Initialize(Product[] products)
        {
            NewDownloadsProductCodes = GetProductCodesForNewDownloadSystem(products);
        }

        public static bool ShouldUseNewDownloads(string productCode)
        {
            // This is reachable only before Initialize, because Initialize always puts the CP code
            // into the array.
            if (NewDownloadsProductCodes == null || NewDownloadsProductCodes.Length == 0)
            {
                throw new ConfigurationErrorsException("Invalid download configuration. NewDownloadsProductCodes is null or empty.");
            }

            return NewDownloadsProductCodes.Contains(productCode, StringComparer.InvariantCultureIgnoreCase);
        }

        private static string[] GetProductCodesForNewDownloadSystem(Product[] products)
        {
            // CP is seeded first, so the result is never empty; if products tagged
            // NewDownloadSystem, in any letter case, have code X, the result is ["CP", "X"].
            var productCodes = new List<string>{ControlPanelProductCode};
            
            foreach (var product in products)
            {
                if (product.Tags.Contains(NewDownloadSystemTag, StringComparer.InvariantCultureIgnoreCase))
                {
                    productCodes.Add(product.ProductCode);
                }
            }

            return productCodes.ToArray();
        }
    }
}
