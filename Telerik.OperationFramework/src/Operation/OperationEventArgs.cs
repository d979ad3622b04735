/*
 * Event data carrying the ObservableOperation that a sequence reports to OperationManager as
 * cancelling or finished.
 */
using System;

namespace Telerik.OperationFramework.Operation
{
    public class OperationEventArgs : EventArgs
    {
        public OperationEventArgs(ObservableOperation operation)
        {
            this.operation = operation;
        }

        public ObservableOperation Operation
        {
            get { return this.operation; }
        }

        private ObservableOperation operation;
    }
}
