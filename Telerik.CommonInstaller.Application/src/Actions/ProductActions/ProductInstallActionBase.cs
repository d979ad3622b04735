/*
 * Base for product actions that run through an installer operation. Each subclass chooses the
 * InstallActionBase through GetInstallAction, and the Action property creates it on first use and
 * keeps it. StatusAction defaults to Install and is overridden by the modify, repair and uninstall
 * kinds.
 */
using Telerik.CommonInstaller.Application.DataModel;
using Telerik.CommonInstaller.Application.Services;

namespace Telerik.CommonInstaller.Application.Actions.ProductActions
{
    public abstract class ProductInstallActionBase : ProductAction
    {
        private InstallActionBase action;

        public ProductInstallActionBase(ProductVersion product)
            : base(product)
        {
        }

        public InstallActionBase Action
        {
            get
            {
                // Built lazily and cached, so every read after the first returns the same
                // operation object.
                if (this.action == null)
                {
                    this.action = this.GetInstallAction(this.Product);
                }

                return this.action;
            }
        }

        public virtual ProductStatusAction StatusAction
        {
            get { return ProductStatusAction.Install; }
        }

        protected abstract InstallActionBase GetInstallAction(ProductVersion product);
    }
}
