/*
 * Product action that removes every installed version of the product through an
 * UninstallAllAction.
 */
using Telerik.CommonInstaller.Application.DataModel;

namespace Telerik.CommonInstaller.Application.Actions.ProductActions
{
    public class ProductUninstallAllAction : ProductInstallActionBase
    {
        public ProductUninstallAllAction(ProductVersion product) : base(product)
        {
        }

        protected override InstallActionBase GetInstallAction(ProductVersion product)
        {
            return new UninstallAllAction(product);
        }
    }
}
