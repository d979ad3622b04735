/*
 * Reports the user's product selections to the remote product-version service. It verifies access
 * for a reduced set converted to the legacy format, then logs the full, unfiltered selection list.
 * Only selections marked Install, AlreadyInstalled or UnableToInstall reach the verification call,
 * and each product code appears there at most once. The Instance property creates one object on
 * first use, wrapping the shared service wrapper.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Telerik.CommonInstaller.DataAccess;
using Telerik.CommonInstaller.DataAccess.Events;
using Telerik.WebSite.Data.CustomDataObjects;

namespace Telerik.CommonInstaller.Application.Services
{
    public class AccessVerificationService
    {
        private static AccessVerificationService instance;
        private readonly ProductVersionServiceWrapper accessVerificationService;

        private AccessVerificationService(ProductVersionServiceWrapper accessVerificationService)
        {
            this.accessVerificationService = accessVerificationService;
        }

        public static AccessVerificationService Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new AccessVerificationService(ProductVersionServiceWrapper.Instance);
                }

                return instance;
            }
        }

        /// <summary>
        /// Any exception from conversion, verification or logging is caught and discarded, so the
        /// caller gets no failure signal. If verification throws, logging is skipped.
        /// </summary>
        public void VerifySelectedProductsAccess(IEnumerable<ProductSelection> productSelections)
        {
            try
            {
                PairOfProductCodeWithClientCollectionProductSelectionType[] wrappedProductSelections = GetLegacyProductSelections(productSelections);

                this.accessVerificationService.VerifySelectedProductsAccess(wrappedProductSelections);
                // Logging gets every original selection, including those the legacy filter dropped
                // and duplicates per product code.
                this.accessVerificationService.LogUserSelectionAsync(productSelections.ToArray());
            }
            catch (Exception)
            {
            }
        }

        private PairOfProductCodeWithClientCollectionProductSelectionType[] GetLegacyProductSelections(IEnumerable<ProductSelection> productSelections)
        {
            // For example, selections (A, Install), (A, UnableToInstall) and B with any other
            // selection value become one legacy entry for A, taken from the first A selection; B
            // is dropped by the filter.
            var result = productSelections
                .Where(productSelection => this.CheckIsSelectionSupportedInLegacySystem(productSelection))
                .GroupBy(productSelection => productSelection.ProductCode)
                .Select(productGroup => productGroup.First())
                .Select(productSelection => ProductSelectionFactory.ConvertToLegacyProductSelection(productSelection))
                .ToArray();

            return result;
        }

        private bool CheckIsSelectionSupportedInLegacySystem(ProductSelection productSelection)
        {
            // The comparison is exact and case-sensitive, so a value such as "install" is filtered
            // out.
            bool isSelectionSupportedInLegacySystem = (productSelection.Selection == "Install")
                || (productSelection.Selection == "AlreadyInstalled")
                || (productSelection.Selection == "UnableToInstall");

            return isSelectionSupportedInLegacySystem;
        }
    }
}
