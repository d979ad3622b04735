/*
 * Product action for moving from a trial build to a developer build. It runs the same
 * InstallAction as a plain install, and its distinct type matters only where actions are told
 * apart by type.
 */
using Telerik.CommonInstaller.Application.DataModel;
using Telerik.CommonInstaller.Application.Services;

namespace Telerik.CommonInstaller.Application.Actions.ProductActions
{
    public class ProductTrialToDevUpdateAction : ProductInstallActionBase
    {
        public ProductTrialToDevUpdateAction(ProductVersion product)
            : base(product)
        {
        }

        protected override InstallActionBase GetInstallAction(ProductVersion product)
        {
            return new InstallAction(product);
        }
    }
}
