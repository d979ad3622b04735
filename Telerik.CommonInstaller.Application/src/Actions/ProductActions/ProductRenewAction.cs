/*
 * Immediate product action that opens the shared renewal page in the browser. It does not depend
 * on which product it was created for.
 */
using Telerik.CommonInstaller.Application.DataModel;
using Telerik.CommonInstaller.Application.Services;

namespace Telerik.CommonInstaller.Application.Actions.ProductActions
{
    public class ProductRenewAction : ImmediateProductAction
    {
        public ProductRenewAction(ProductVersion product) : base(product)
        {
        }

        public override void Execute()
        {
            BrowserService.Instance.TryOpenUrl(TelerikWebsiteLinks.Instance.RenewProductUri);
        }
    }
}
