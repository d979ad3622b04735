/*
 * Product action that runs an UpdateAction for the given target version.
 */
using Telerik.CommonInstaller.Application.DataModel;

namespace Telerik.CommonInstaller.Application.Actions.ProductActions
{
    public class ProductUpdateAction : ProductInstallActionBase
    {
        public ProductUpdateAction(ProductVersion product) : base(product) { }

        protected override InstallActionBase GetInstallAction(ProductVersion product)
        {
            return new UpdateAction(product);
        }
    }
}
