/*
 * Customization section for Visual Studio integration that splits its products into two columns,
 * with the left column taking the larger half when the count is odd.
 */
using System.Collections.Generic;
using System.Linq;

namespace Telerik.CommonInstaller.WebInstaller.ViewModels
{
    public class VisualStudioIntegrationCustomizationViewModel : ProductsCustomizationViewModel
    {
        private readonly int leftColumnProductsCount;

        public VisualStudioIntegrationCustomizationViewModel(IList<ProductPreviewViewModel> products, bool isExpanded)
            : base(products, isExpanded)
        {
            // Half, rounded up: 5 products give (5+1)/2 = 3 on the left and 2 on the right, 4 give
            // 2 and 2, and 0 give none. The count is fixed here, while the column lists are
            // rebuilt on every read.
            this.leftColumnProductsCount = (this.Products.Count + 1) / 2;
        }

        public override string Title
        {
            get
            {
                return "Visual Studio Integration";
            }
        }

        public override string ToolTipMessage
        {
            get
            {
                return "Click to show or hide Visual Studio integration features";
            }
        }

        public IList<ProductPreviewViewModel> LeftColumnProducts
        {
            get
            {
                var leftColumnProducts = this.Products.Take(this.leftColumnProductsCount).ToList();
                return leftColumnProducts;
            }
        }

        public IList<ProductPreviewViewModel> RightColumnProducts
        {
            get
            {
                var rightColumnProducts = this.Products.Skip(this.leftColumnProductsCount).ToList();
                return rightColumnProducts;
            }
        }
    }
}
