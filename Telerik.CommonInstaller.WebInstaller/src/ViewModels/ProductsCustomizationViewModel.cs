/*
 * Abstract base for an expandable customization section over a list of product previews.
 * Subclasses supply the title and tooltip text, and this class tracks the expansion state and
 * whether the section has any products to show.
 */
namespace Telerik.CommonInstaller.WebInstaller.ViewModels
{
    using System.Collections.Generic;

    using Telerik.CommonInstaller.InstallerUIBase.ViewModels;

    public abstract class ProductsCustomizationViewModel : ViewModelBase
    {
        private bool isExpanded;

        public ProductsCustomizationViewModel(IList<ProductPreviewViewModel> products, bool isExpanded)
        {
            this.Products = products;
            // Computed once, so later changes to the list do not update it. A null list would
            // throw here.
            this.ShouldShowCustomization = this.Products.Count > 0;
            this.IsExpanded = isExpanded;
        }

        public IList<ProductPreviewViewModel> Products { get; protected set; }

        public bool ShouldShowCustomization { get; private set; }

        public bool IsExpanded
        {
            get
            {
                return this.isExpanded;
            }

            set
            {
                // Skips the assignment and the notification when the value is unchanged.
                if (this.isExpanded == value)
                {
                    return;
                }

                this.isExpanded = value;
                this.RaisePropertyChanged("IsExpanded");
            }
        }

        public abstract string Title { get; }

        public abstract string ToolTipMessage { get; }
    }
}
