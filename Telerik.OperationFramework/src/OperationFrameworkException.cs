using System;

namespace Telerik.OperationFramework
{
    /// <summary>
    /// Raised when the framework meets an operation in a state it cannot continue from.
    /// </summary>
    public class OperationFrameworkException : Exception
    {
        public OperationFrameworkException(string message)
            : base(message)
        {
        }
    }
}
