/*
 * Base for product actions that run when Execute is called. Subclasses implement Execute, call
 * RaiseExecuted to notify Executed listeners, and may override CanExecute, which is true by
 * default.
 */
using System;
using Telerik.CommonInstaller.Application.DataModel;

namespace Telerik.CommonInstaller.Application.Actions.ProductActions
{
    public abstract class ImmediateProductAction : ProductAction
    {
        public ImmediateProductAction(ProductVersion product) : 
            base(product) { }

        public event EventHandler Executed;
        public abstract void Execute();

        public virtual bool CanExecute
        {
            get { return true; }
        }

        protected void RaiseExecuted()
        {
            if (this.Executed != null)
                this.Executed(this, new EventArgs());
        }
    }
}
