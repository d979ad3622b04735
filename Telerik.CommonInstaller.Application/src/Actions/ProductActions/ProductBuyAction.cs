/*
 * Product action that opens the buy page for the product's code in the browser as soon as it is
 * executed.
 */
using Telerik.CommonInstaller.Application.DataModel;
using Telerik.CommonInstaller.Application.Helpers;
using Telerik.CommonInstaller.Application.Services;

namespace Telerik.CommonInstaller.Application.Actions.ProductActions
{
    public class ProductBuyAction : ImmediateProductAction
    {
        private readonly string purchaseUri;
        
        public ProductBuyAction(ProductVersion product) : base(product)
        {
            // The link is worked out once, from the product code, when the action is constructed.
            this.purchaseUri = WebsiteLinkHelper.GetBuyLink(product.Code);
        }

        public override void Execute()
        {
            BrowserService.Instance.TryOpenUrl(this.purchaseUri);
        }
    }
}
