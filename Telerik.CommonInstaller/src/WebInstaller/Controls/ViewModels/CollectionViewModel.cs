/*
 * Turns a ProductCollection into one ProductViewModel per product and relays each item's check
 * change as this collection's SelectedProductsChanged event. The constructor must fill Products
 * first, because the highlighted product and the four summary flags are all read from that list.
 * Callers then enumerate lazy filtered views of the items: selected-and-installable, blocked, and
 * installed. The selected items become install or modify actions through the overridable
 * GetAction.
 */
namespace Telerik.CommonInstaller.WebInstaller.Controls.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Telerik.CommonInstaller.Application.Actions;
    using Telerik.CommonInstaller.Application.DataModel;
    using Telerik.CommonInstaller.Application.Helpers;
    using Telerik.CommonInstaller.InstallerUIBase.Helpers;
    using Telerik.CommonInstaller.InstallerUIBase.ViewModels;

    /// <summary>
    /// Groups the product view models of one collection and derives summary flags and install
    /// actions from their states.
    /// </summary>
    public class CollectionViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing delegate for SelectedProductsChanged; the explicit add and remove accessors
        /// combine handlers into it, and RaiseSelectedProductsChanged invokes it.
        /// </summary>
        private EventHandler selectedProductsChangedHandler;

        private string name;

        private List<ProductViewModel> products;

        private ProductViewModel highlightedProduct;

        /// <summary>
        /// Leaves Products, Name and HighlightedProduct null and all four Has... flags false.
        /// </summary>
        public CollectionViewModel()
        {
        }

        /// <summary>
        /// The Has... flags are computed once here and never refreshed, so they reflect the states
        /// at construction only.
        /// </summary>
        public CollectionViewModel(ProductCollection collection)
        {
            Name = collection.Title;
            // Must run before the lines below, which all read Products; a collection of three
            // products yields three items in source order.
            Products = CreateCompositeItemViewModels(collection.Products);

            // Goes through the setter, so PropertyChanged for HighlightedProduct is raised during
            // construction whenever a Product-type item exists.
            HighlightedProduct = GetHighlightedProduct();
            HasAnyMissingPrerequisites = GetHasAnyMissingPrerequisites(Products);
            HasAnyFullyInstalledProducts = GetHasAnyFullyInstalled(Products);
            HasAnyPartiallyInstalledProducts = GetHasAnyPartiallyInstalled(Products);
            HasAnyNotInstalledProducts = GetHasAnyNotInstalled(Products);
        }

        public event EventHandler SelectedProductsChanged
        {
            add
            {
                this.selectedProductsChangedHandler += value;
            }

            remove
            {
                this.selectedProductsChangedHandler -= value;
            }
        }

        public List<ProductViewModel> Products
        {
            get
            {
                return this.products;
            }

            set
            {
                // Compares references: assigning the same list instance does nothing, while a
                // different list with equal contents still replaces it.
                if (this.products == value)
                {
                    return;
                }

                this.products = value;

                // Raises "ProductGroups", not "Products", so a binding to Products is not notified
                // of the new list.
                RaisePropertyChanged("ProductGroups");
            }
        }

        public string Name
        {
            get
            {
                return this.name;
            }

            set
            {
                if (this.name == value)
                {
                    return;
                }

                this.name = value;

                RaisePropertyChanged("Name");
            }
        }

        public ProductViewModel HighlightedProduct
        {
            get
            {
                return this.highlightedProduct;
            }

            set
            {
                if (this.highlightedProduct == value)
                {
                    return;
                }

                this.highlightedProduct = value;

                RaisePropertyChanged("HighlightedProduct");
            }
        }

        /// <summary>
        /// Set only by the parameterized constructor; checking or unchecking items later never
        /// changes it.
        /// </summary>
        public bool HasAnyNotInstalledProducts { get; private set; }

        public bool HasAnyMissingPrerequisites { get; private set; }

        public bool HasAnyFullyInstalledProducts { get; private set; }

        public bool HasAnyPartiallyInstalledProducts { get; private set; }

        /// <summary>
        /// Yields lazily from Products, so the result follows check state at the time it is
        /// enumerated.
        /// </summary>
        public virtual IEnumerable<ProductViewModel> GetNotBlockedSelectedProducts()
        {
            foreach (ProductViewModel product in Products)
            {
                if (product.ShouldInstall)
                {
                    yield return product;
                }
            }
        }

        /// <summary>
        /// Lazy like the other filters; HasInstallationBlockingIssues is read from each item at
        /// enumeration time.
        /// </summary>
        public IEnumerable<ProductViewModel> GetBlockedProducts()
        {
            foreach (ProductViewModel product in Products)
            {
                if (product.HasInstallationBlockingIssues)
                {
                    yield return product;
                }
            }
        }

        /// <summary>
        /// Tests the product's raw installation state, not StateIndicator, so an item shown as Full
        /// only because a newer version is installed, while its state is NotInstalled, is left out.
        /// </summary>
        public IEnumerable<ProductViewModel> GetInstalledProducts()
        {
            foreach (ProductViewModel product in Products)
            {
                if (product.Product.ProductInstallationState == ProductInstallationState.FullyInstalled ||
                    product.Product.ProductInstallationState == ProductInstallationState.PartiallyInstalled)
                {
                    yield return product;
                }
            }
        }

        /// <summary>
        /// Each enumeration creates fresh action objects; with two selected items, one
        /// PartiallyInstalled and one NotInstalled, it yields a ModifyAction and then an
        /// InstallAction.
        /// </summary>
        public virtual IEnumerable<InstallActionBase> GetNotBlockedSelectedProductActions()
        {
            foreach (ProductViewModel productViewModel in GetNotBlockedSelectedProducts())
            {
                yield return GetAction(productViewModel);
            }
        }

        /// <summary>
        /// A product installed as a sibling is modified; every other selected product is installed.
        /// </summary>
        protected virtual InstallActionBase GetAction(ProductViewModel productViewModel)
        {
            if (productViewModel.Product.ProductInstallationState == ProductInstallationState.PartiallyInstalled)
            {
                return new ModifyAction(productViewModel.Product);
            }

            return new InstallAction(productViewModel.Product);
        }

        private bool GetHasAnyMissingPrerequisites(List<ProductViewModel> products)
        {
            // Blocked is assigned only when an item is not already Full, so a fully installed
            // product with blocking issues does not set this flag.
            return products.Any(p => p.StateIndicator == StateIndicator.Blocked);
        }

        private bool GetHasAnyFullyInstalled(List<ProductViewModel> products)
        {
            return products.Any(p => p.StateIndicator == StateIndicator.Full);
        }

        private bool GetHasAnyPartiallyInstalled(List<ProductViewModel> products)
        {
            return products.Any(p => p.StateIndicator == StateIndicator.Partial);
        }

        private bool GetHasAnyNotInstalled(List<ProductViewModel> products)
        {
            // None covers items that are not installed, not blocked and not partial.
            return products.Any(p => p.StateIndicator == StateIndicator.None);
        }

        /// <summary>
        /// Each product view model is built from the latest version only, and any check change
        /// re-raises SelectedProductsChanged on this collection.
        /// </summary>
        private List<ProductViewModel> CreateCompositeItemViewModels(IEnumerable<ProductWithVersions> products)
        {
            var list = new List<ProductViewModel>();

            foreach (ProductWithVersions product in products)
            {
                // Only LatestVersion is wrapped; other versions of the product get no view model
                // here.
                ProductViewModel productViewModel = new ProductViewModel(product.LatestVersion);

                // The handler captures this collection, so each item forwards its check change
                // with the collection as sender, not the item.
                productViewModel.IsCheckedChanged += (s, e) => RaiseSelectedProductsChanged();

                list.Add(productViewModel);
            }

            return list;
        }

        /// <summary>
        /// Null when no item has selection type Product.
        /// </summary>
        private ProductViewModel GetHighlightedProduct()
        {
            // FirstOrDefault follows list order, so with several Product-type items only the
            // earliest is highlighted.
            ProductViewModel product = Products.FirstOrDefault(p => p.Product.SelectionType == DataModels.ProductType.Product);

            return product;
        }

        private void RaiseSelectedProductsChanged()
        {
            // With no subscribers, the check change is dropped without effect.
            if (this.selectedProductsChangedHandler != null)
            {
                this.selectedProductsChangedHandler(this, EventArgs.Empty);
            }
        }
    }
}
