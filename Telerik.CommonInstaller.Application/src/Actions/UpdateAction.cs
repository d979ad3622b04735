using Telerik.CommonInstaller.Application.DataModel;
using Telerik.OperationFramework.Interfaces;

namespace Telerik.CommonInstaller.Application.Actions
{
    /// <summary>
    /// An update is carried out by the installer's install operation on the newer version.
    /// </summary>
    public class UpdateAction : InstallActionBase
    {
        public UpdateAction(ProductVersion product)
            : base(product)
        {
        }

        protected override IOperationSequenceCookie GetSequenceCookie()
        {
            return ProductInstaller.Instance.InstallProduct(this.Product);
        }
    }
}
