/*
 * Install-type product action whose underlying operation is an InstallAction for the product.
 */
using Telerik.CommonInstaller.Application.DataModel;

namespace Telerik.CommonInstaller.Application.Actions.ProductActions
{
    public class ProductInstallAction : ProductInstallActionBase
    {
        public ProductInstallAction(ProductVersion product) : base(product)
        {
        }

        protected override InstallActionBase GetInstallAction(ProductVersion product)
        {
            return new InstallAction(product);
        }
    }
}
