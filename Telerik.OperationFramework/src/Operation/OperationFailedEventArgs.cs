using System;

namespace Telerik.OperationFramework.Operation
{
    /// <summary>
    /// Event args for the operation's failed event.
    /// </summary>
    public class OperationFailedEventArgs : EventArgs
    {
        /// <summary>
        /// Wraps the ErrorDetails passed to OnFailed, which the cookie then stores.
        /// </summary>
        public OperationFailedEventArgs(ErrorDetails error)
		{
            this.ErrorDetails = error;
        }

        public ErrorDetails ErrorDetails { get; private set; }
    }
}
