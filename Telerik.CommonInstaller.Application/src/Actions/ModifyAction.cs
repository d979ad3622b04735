/*
 * Install action for modifying a product. GetSequenceCookie, the base class's override point for
 * the sequence to run, returns the operation sequence that ProductInstaller creates for modifying
 * this product.
 */
using Telerik.CommonInstaller.Application.DataModel;
using Telerik.OperationFramework.Interfaces;

namespace Telerik.CommonInstaller.Application.Actions
{
    public class ModifyAction : InstallActionBase
    {
        #region Constructors
        public ModifyAction(ProductVersion product)
            : base(product)
        { } 
        #endregion

        protected override IOperationSequenceCookie GetSequenceCookie()
        {
            var sequenceCookie = ProductInstaller.Instance.ModifyProduct(this.Product);
            return sequenceCookie;
        }
    }
}
