using Telerik.CommonInstaller.Application.DataModel;
using Telerik.OperationFramework.Interfaces;

namespace Telerik.CommonInstaller.Application.Actions
{
    /// <summary>
    /// Runs the installer's repair operation for one product version.
    /// </summary>
    public class RepairAction : InstallActionBase
    {
        public RepairAction(ProductVersion product)
            : base(product)
        {
        }

        protected override IOperationSequenceCookie GetSequenceCookie()
        {
            return ProductInstaller.Instance.RepairProduct(this.Product);
        }
    }
}
