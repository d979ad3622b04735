/*
 * Base progress report holding only a message; subclasses add percentages or byte counts, and
 * cookies keep the latest instance received.
 */
using Telerik.OperationFramework.Operation;

namespace Telerik.OperationFramework.Operation
{
    /// <summary>
    /// Encapsulates progress of the operation.
    /// </summary>
    public class OperationProgress
    {
        public OperationProgress(string progressMessage)
        {
            this.ProgressMessage = progressMessage;
        }

        public string ProgressMessage { get; private set; }
    }
}
