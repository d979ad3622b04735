/*
 * Product action that repairs an installed product through a RepairAction and reports Repair as
 * its status action. ControlPanelItemModel offers it only when the installed version asks for a
 * repair.
 */
using Telerik.CommonInstaller.Application.DataModel;
using Telerik.CommonInstaller.Application.Services;

namespace Telerik.CommonInstaller.Application.Actions.ProductActions
{
    public class ProductRepairAction : ProductInstallActionBase
    {
        public ProductRepairAction(ProductVersion product)
            : base(product)
        {
        }

        public override ProductStatusAction StatusAction
        {
            get
            {
                return ProductStatusAction.Repair;
            }
        }

        protected override InstallActionBase GetInstallAction(ProductVersion product)
        {
            return new RepairAction(product);
        }
    }
}
