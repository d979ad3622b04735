/*
 * Base for actions tied to one product version, which is held in an overridable, settable Product
 * property.
 */
using Telerik.CommonInstaller.Application.DataModel;

namespace Telerik.CommonInstaller.Application.Actions.ProductActions
{
    public class ProductAction
    {
        public ProductAction(ProductVersion product)
        {
            this.Product = product;
        }

        public virtual ProductVersion Product { get; set; }
    }
}
