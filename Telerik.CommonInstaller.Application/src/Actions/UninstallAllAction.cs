using Telerik.CommonInstaller.Application.DataModel;
using Telerik.OperationFramework.Interfaces;

namespace Telerik.CommonInstaller.Application.Actions
{
    /// <summary>
    /// Runs the installer's operation that removes all versions of the product.
    /// </summary>
    public class UninstallAllAction : InstallActionBase
    {
        public UninstallAllAction(ProductVersion product)
            : base(product)
        {
        }

        protected override IOperationSequenceCookie GetSequenceCookie()
        {
            return ProductInstaller.Instance.UninstallAllProductVersions(this.Product);
        }
    }
}
