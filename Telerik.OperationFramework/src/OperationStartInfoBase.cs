/*
 * Describes an operation still to be created; Equals and GetHashCode defer to subclass hooks, and
 * OperationManager uses infos as dictionary keys, so two infos that compare equal share one queued
 * ObservableOperation rather than creating another.
 */
using Telerik.OperationFramework.Interfaces;
using Telerik.OperationFramework.Operation;

namespace Telerik.OperationFramework
{
    public abstract class OperationStartInfoBase
    {
        public OperationStartInfoBase() { }

        public OperationStartInfoBase(string operationTitle)
        {
            this.OperationTitle = operationTitle;
        }

        public string OperationTitle { get; private set; }

        public virtual object Tag { get; set; }
        
        public override bool Equals(object obj)
        {
            return this.EqualTo(obj);
        }

        public override int GetHashCode()
        {
            return this.GenerateHashCode();
        }

        protected internal abstract OperationBase CreateOperation();

        protected abstract bool EqualTo(object obj);

        protected abstract int GenerateHashCode();
    }
}
