/*
 * Customization section for demos that supplies a fixed title and tooltip. The base section view
 * model handles the product list and the expansion state.
 */
namespace Telerik.CommonInstaller.WebInstaller.ViewModels
{
    using System.Collections.Generic;

    public class DemosCustomizationViewModel : ProductsCustomizationViewModel
    {
        public DemosCustomizationViewModel(IList<ProductPreviewViewModel> products, bool isExpanded)
            : base(products, isExpanded)
        {
        }

        public override string Title
        {
            get
            {
                return "Install Demos";
            }
        }

        public override string ToolTipMessage
        {
            get
            {
                return "Click to show or hide demos features";
            }
        }
    }
}
