/*
 * Product action that modifies an installed product through a ModifyAction and reports Modify as
 * its status action.
 */
using Telerik.CommonInstaller.Application.DataModel;
using Telerik.CommonInstaller.Application.Services;

namespace Telerik.CommonInstaller.Application.Actions.ProductActions
{
    public class ProductModifyAction : ProductInstallActionBase
    {
        public ProductModifyAction(ProductVersion product) : base(product) { }

        public override ProductStatusAction StatusAction
        {
            get
            {
                return ProductStatusAction.Modify;
            }
        }

        protected override InstallActionBase GetInstallAction(ProductVersion product)
        {
            return new ModifyAction(product);
        }
    }
}
