/*
 * Product action that removes one installed version through an UninstallAction and reports
 * Uninstall as its status action.
 */
using Telerik.CommonInstaller.Application.DataModel;
using Telerik.CommonInstaller.Application.Services;

namespace Telerik.CommonInstaller.Application.Actions.ProductActions
{
    public class ProductUninstallAction : ProductInstallActionBase
    {
        public ProductUninstallAction(ProductVersion product) : base(product) { }

        public override ProductStatusAction StatusAction
        {
            get
            {
                return ProductStatusAction.Uninstall;
            }
        }

        protected override InstallActionBase GetInstallAction(ProductVersion product)
        {
            return new UninstallAction(product);
        }
    }
}
