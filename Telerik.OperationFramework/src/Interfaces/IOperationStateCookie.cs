using System;
using Telerik.OperationFramework.Operation;

namespace Telerik.OperationFramework.Interfaces
{
    /// <summary>
    /// Pending and Suspended come before Running; Completed, Cancelled and Failed are end states.
    /// The other names are the application layer's spellings of the same states.
    /// </summary>
    public enum OperationState
    {
        Pending,
        Suspended,
        Running,
        Completed,
        Cancelled,
        Failed,
        Idle = Pending,
        Created = Pending,
        FinishedSuccessfully = Completed,
        FinishedFailed = Failed,
        Stopped = Cancelled,
        Blocked = Cancelled
    }

    /// <summary>
    /// Read-only view of one operation's state; OperationStateChanged fires on every state
    /// transition.
    /// </summary>
    public interface IOperationStateCookie
    {
        event EventHandler OperationStateChanged;

        event EventHandler OperationProgressChanged;

        string OperationTitle { get; }

        OperationState OperationState { get; }

        ErrorDetails ErrorDetails { get; }

        OperationProgress OperationProgress { get; }

        object Tag { get; set; }
    }
}
