using System;

namespace Telerik.OperationFramework.Operation
{
    /// <summary>
    /// Contains all the startup information necessary to start <see cref="ActionOperation"/>.
    /// </summary>
    public class ActionOperationStartInfo : OperationStartInfoBase
    {
        /// <summary>
        /// Two infos with the same hashCode are treated as the same operation and share one run,
        /// even if their actions differ.
        /// </summary>
        public ActionOperationStartInfo(string title, System.Action action, int hashCode)
            : base(title)
        {
            this.Action = action;
            this.hashCode = hashCode;
        }

        /// <summary>
        /// Gets the action to be executed when the operation is started.
        /// </summary>
        public System.Action Action { get; private set; }

        /// <summary>
        /// Gets or sets the value whether the errors should be ignored.
        /// </summary>
        public bool IgnoreErrors { get; set; }

        protected internal override OperationBase CreateOperation()
        {
            return new ActionOperation(this);
        }

        protected override bool EqualTo(object obj)
        {
            // Compares only hash codes, so obj must be non-null, and any object with the same hash
            // code counts as equal.
            return obj.GetHashCode() == this.GetHashCode();
        }

        protected override int GenerateHashCode()
        {
            return this.hashCode;
        }

        private readonly int hashCode;
    }
}
