/*
 * Customization section with a single switch that selects or clears the desktop shortcuts feature
 * on every listed product. The section starts collapsed.
 */
namespace Telerik.CommonInstaller.WebInstaller.ViewModels
{
    using System.Collections.Generic;

    public class DesktopShortcutsCustomizationViewModel : ProductsCustomizationViewModel
    {
        private bool shouldCreateDesktopShortcuts;

        public DesktopShortcutsCustomizationViewModel(IList<ProductPreviewViewModel> products)
            : base(products, false)
        {
            // The field starts false, so this assignment passes the change check and selects the
            // shortcut feature on each product during construction.
            this.ShouldCreateDesktopShortcuts = true;
        }

        public bool ShouldCreateDesktopShortcuts
        {
            get
            {
                return this.shouldCreateDesktopShortcuts;
            }

            set
            {
                // An unchanged value is ignored, so the products are not touched again and no
                // notification fires.
                if (value != this.shouldCreateDesktopShortcuts)
                {
                    this.shouldCreateDesktopShortcuts = value;
                    this.SetFeaturesSelection(value);
                    this.RaisePropertyChanged("ShouldCreateDesktopShortcuts");
                }
            }
        }

        public override string Title
        {
            get
            {
                return "Create Desktop Shortcuts";
            }
        }

        public override string ToolTipMessage
        {
            get
            {
                return "Create desktop shortcuts for any applicable product";
            }
        }

        /// <summary>
        /// Products without a desktop shortcuts feature ignore the value, because
        /// ProductPreviewViewModel's setter checks HasDesktopShortcutsFeature first.
        /// </summary>
        private void SetFeaturesSelection(bool selected)
        {
            foreach (var product in this.Products)
            {
                product.ShouldInstallDesktopShortcuts = selected;
            }
        }
    }
}
