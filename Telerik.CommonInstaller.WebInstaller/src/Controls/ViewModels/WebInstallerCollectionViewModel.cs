/*
 * Splits the product view models of a collection into four display groups: products already
 * installed, and not-installed products whose selection type is preselect, suggestion or other.
 * The constructor first sorts the shared Products list by display order, so each group built from
 * it keeps that order. It then computes each group, a show flag per group that is true only when
 * that group is non-empty, the all-selected flag and the read-only state. All of these are set
 * only in the constructor, so later changes to product states do not update them.
 */
using System.Collections.Generic;
using System.Linq;
using Telerik.CommonInstaller.Application.DataModel;
using Telerik.CommonInstaller.DataModels;
using Telerik.CommonInstaller.InstallerUIBase.Helpers;

namespace Telerik.CommonInstaller.WebInstaller.Controls.ViewModels
{
    public class WebInstallerCollectionViewModel : CollectionViewModel
    {
        public WebInstallerCollectionViewModel(ProductCollection collection)
            : base(collection)
        {
            // Sorting must come before the grouping calls, because each group is a filtered copy
            // of Products taken at that moment.
            this.SortProductsByDisplayOrder();

            this.AboutToInstallProducts = this.GetAboutToInstallProducts();
            this.AlreadyInstalledProducts = this.GetAlreadyInstalledProducts();
            this.SuggestedProducts = this.GetSuggestedProducts();
            this.OtherProducts = this.GetOtherProducts();

            this.ShouldShowAboutToInstallProducts = !(this.AboutToInstallProducts.Count == 0);
            this.ShouldShowAlreadyInstalledProducts = !(this.AlreadyInstalledProducts.Count == 0);
            this.ShouldShowSuggestedProducts = !(this.SuggestedProducts.Count == 0);
            this.ShouldShowOtherProducts = !(this.OtherProducts.Count == 0);

            this.AreAllProductsSelectedAndNotInstalled = this.CheckAreAllProductsSelectedAndNotInstalled();
            this.UpdateProductsReadOnlyState();
        }

        public List<ProductViewModel> AboutToInstallProducts { get; private set; }
        public bool ShouldShowAboutToInstallProducts { get; private set; }
        public List<ProductViewModel> AlreadyInstalledProducts { get; private set; }
        public bool ShouldShowAlreadyInstalledProducts { get; private set; }
        public List<ProductViewModel> SuggestedProducts { get; private set; }
        public bool ShouldShowSuggestedProducts { get; private set; }
        public List<ProductViewModel> OtherProducts { get; private set;}
        public bool ShouldShowOtherProducts { get; private set; }
        public bool AreAllProductsSelectedAndNotInstalled { get; private set; }

        private List<ProductViewModel> GetAboutToInstallProducts()
        {
            // Not installed
            var notInstalledProducts = this.Products.Where(p => !this.ProductIsInstalled(p));

            // Installed products are excluded even when preselected, so a product never appears
            // both here and in the installed group.
            var selectedNotInstalledProducts = notInstalledProducts.Where(p => p.Product.SelectionType == ProductType.Preselect);

            return selectedNotInstalledProducts.ToList();
        }

        private List<ProductViewModel> GetAlreadyInstalledProducts()
        {
            var installedProducts = this.Products.Where(p => this.ProductIsInstalled(p));

            return installedProducts.ToList();
        }

        private List<ProductViewModel> GetSuggestedProducts()
        {
            var notInstalledProducts = this.Products.Where(p => !this.ProductIsInstalled(p));

            var suggestedProducts = notInstalledProducts.Where(p => p.Product.SelectionType == ProductType.Suggestion);

            return suggestedProducts.ToList();
        }

        /// <summary>
        /// A not-installed product whose selection type is none of Preselect, Suggestion or Other
        /// falls into no group.
        /// </summary>
        private List<ProductViewModel> GetOtherProducts()
        {
            var notInstalledProducts = this.Products.Where(p => !this.ProductIsInstalled(p));

            var otherProducts = notInstalledProducts.Where(p => p.Product.SelectionType == ProductType.Other);

            return otherProducts.ToList();
        }

        /// <summary>
        /// This is true only when the count of not-installed, checked-by-default products equals
        /// the total count. For example, 3 products with 2 of them counted give false.
        /// </summary>
        private bool CheckAreAllProductsSelectedAndNotInstalled()
        {
            var notInstalledProducts = this.Products.Where(p => !this.ProductIsInstalled(p));

            var selectedNotInstalledProducts = notInstalledProducts.Where(p => p.Product.IsCheckedByDefault);

            // Any installed product makes this false, because it lowers the left count but not
            // Products.Count.
            return selectedNotInstalledProducts.Count() == this.Products.Count;
        }

        private void UpdateProductsReadOnlyState()
        {
            // Example: a lone product in state Full becomes read-only, while a lone Partial
            // product, or any list of two or more, is left as it is.
            if (this.Products.Count == 1 && this.Products[0].StateIndicator != StateIndicator.Partial)
            {
                this.Products[0].IsReadOnly = true;
            }
        }

        /// <summary>
        /// Partially installed products count as installed, so they go to the installed group and
        /// are kept out of every not-installed group.
        /// </summary>
        private bool ProductIsInstalled(ProductViewModel product)
        {
            return product.StateIndicator == StateIndicator.Full || product.StateIndicator == StateIndicator.Partial;
        }

        private void SortProductsByDisplayOrder()
        {
            // List.Sort is not stable, so products with equal DisplayOrder may end up in any
            // relative order.
            this.Products.Sort((x, y) => x.DisplayOrder.CompareTo(y.DisplayOrder));
        }
    }
}
