/*
 * Describes the operations a sequence runs. It exposes their cookies, reports which operations are
 * ready to start, and removes finished ones.
 */
using System.Collections.Generic;
using Telerik.OperationFramework.Operation;

namespace Telerik.OperationFramework.Interfaces
{
    public interface IOperationDependencies : IEnumerable<ObservableOperation>
    {
        int OperationCount { get; }

        IEnumerable<IOperationStateCookie> GetCookies();

        HashSet<ObservableOperation> GetOperationsReadyToStart();

        void Remove(ObservableOperation observableOperation);
    }
}
