using Telerik.CommonInstaller.Application.DataModel;
using Telerik.OperationFramework.Interfaces;

namespace Telerik.CommonInstaller.Application.Actions
{
    /// <summary>
    /// Installs one product version through the product installer's install operations.
    /// </summary>
    public class InstallAction : InstallActionBase
    {
        public InstallAction(ProductVersion product)
            : base(product)
        {
        }

        protected override IOperationSequenceCookie GetSequenceCookie()
        {
            return ProductInstaller.Instance.InstallProduct(this.Product);
        }
    }
}
