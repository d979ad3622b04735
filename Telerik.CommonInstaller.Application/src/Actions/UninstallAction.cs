using Telerik.CommonInstaller.Application.DataModel;
using Telerik.OperationFramework.Interfaces;

namespace Telerik.CommonInstaller.Application.Actions
{
    /// <summary>
    /// Runs the installer's uninstall operation for one product version.
    /// </summary>
    public class UninstallAction : InstallActionBase
    {
        public UninstallAction(ProductVersion product)
            : base(product)
        {
        }

        protected override IOperationSequenceCookie GetSequenceCookie()
        {
            return ProductInstaller.Instance.UninstallProduct(this.Product);
        }
    }
}
