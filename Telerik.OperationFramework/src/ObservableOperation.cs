/*
 * Pairs an operation with the state cookie that observes it, so the manager, sequences and
 * dependency lists can pass both as one unit; as a dictionary key it compares by reference.
 */
using Telerik.OperationFramework.Interfaces;

namespace Telerik.OperationFramework
{
    public class ObservableOperation
    {
        public ObservableOperation(Operation.OperationBase operation, IOperationStateCookie cookie)
        {
            this.operation = operation;
            this.cookie = cookie;
        }

        public IOperationStateCookie Cookie
        {
            get { return this.cookie; }
        }

        public Operation.OperationBase Operation
        {
            get { return this.operation; }
        }

        private Operation.OperationBase operation;
        private IOperationStateCookie cookie;
    }
}
