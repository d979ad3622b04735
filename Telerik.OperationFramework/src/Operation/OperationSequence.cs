/*
 * Runs a set of dependent operations. It asks the dependency set which operations are ready,
 * adopts each one once, listens to its cookie, and removes it when it finishes so the next ready
 * ones can be handled. If any operation fails or is cancelled, the sequence enters cancellation.
 * From then on, started operations and newly ready ones are reported through OperationCancelling
 * instead of being started. The sequence never cancels an operation itself; that is left to
 * whoever handles OperationCancelling.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.OperationFramework.Interfaces;
using Telerik.OperationFramework.ResourceOperation;

namespace Telerik.OperationFramework.Operation
{
    internal class OperationSequence
    {
        /// <summary>
        /// Shrinks as operations finish, and GetOperationsReadyToStart is asked again after each
        /// removal.
        /// </summary>
        private readonly IOperationDependencies operationDependencies;
        /// <summary>
        /// Once set it is never cleared, so a sequence that has failed or been cancelled cannot go
        /// back to starting operations.
        /// </summary>
        private bool cancellationPending;

        /// <summary>
        /// Holds every operation ever passed to HandleOperation, so an operation that shows up
        /// again in a later ready set is not handled twice.
        /// </summary>
        private readonly HashSet<ObservableOperation> startedOperations;

        public OperationSequence(IOperationDependencies operationDependencies)
        {
            if (operationDependencies == null)
            {
                throw new ArgumentNullException("operations");
            }

            if (operationDependencies.OperationCount == 0)
            {
                throw new ArgumentException("operations");
            }

            this.operationDependencies = operationDependencies;
            this.startedOperations = new HashSet<ObservableOperation>();
        }

        public event EventHandler<OperationEventArgs> OperationCancelling;

        public event EventHandler<OperationEventArgs> OperationFinished;

        /// <summary>
        /// The cookies are copied into a new list when this is called, so later removals from the
        /// dependency set do not change the list.
        /// </summary>
        public IOperationSequenceCookie GetCookie()
        {
            var cookies = this.operationDependencies.GetCookies().ToList();
            return new OperationSequenceCookie(cookies, this);
        }

        internal void Start()
        {
            this.HandleOperationsReadyToStart();
        }

        internal void CancelSequence()
        {
            // The flag is set before walking the current operations so that any operation reached
            // later through HandleOperation is also reported as cancelling instead of being
            // started.
            this.cancellationPending = true;
            this.CancelCurrentOperations();
        }

        private void CancelCurrentOperations()
        {
            IEnumerable<ObservableOperation> operations = this.GetCurrentOperations();
            foreach (var operation in operations)
            {
                this.OnOperationCancelling(operation);
            }
        }

        private IEnumerable<ObservableOperation> GetCurrentOperations()
        {
            // Started operations that have not finished yet. Copied so cancelling handlers may
            // change the started set while it is being walked.
            return this.startedOperations
                .Where(o => o.Cookie.OperationState != OperationState.Completed && o.Cookie.OperationState != OperationState.Failed && o.Cookie.OperationState != OperationState.Cancelled)
                .ToArray();
        }

        /// <summary>
        /// Acts on a newly adopted operation according to its current state, under a lock on the
        /// operation object. An operation that had already finished before the sequence reached it
        /// is removed without an OperationFinished event, which may make further operations ready.
        /// </summary>
        private void HandleOperation(ObservableOperation observableOperation)
        {
            lock (observableOperation.Operation)
            {
                switch (observableOperation.Cookie.OperationState)
                {
                    case OperationState.Pending:
                        // Subscribing before StartAsync ensures that state changes raised while
                        // the operation starts are not missed.
                        this.Subscribe(observableOperation);
                        if (this.cancellationPending)
                        {
                            this.OnOperationCancelling(observableOperation);
                        }
                        else
                        {
                            observableOperation.Operation.StartAsync();
                        }

                        break;
                    case OperationState.Suspended:
                    case OperationState.Running:
                        this.Subscribe(observableOperation);
                        if (this.cancellationPending)
                        {
                            this.OnOperationCancelling(observableOperation);
                        }

                        break;
                    case OperationState.Completed:
                    case OperationState.Failed:
                        this.operationDependencies.Remove(observableOperation);
                        // The recursion stops because HandleOperationsReadyToStart skips
                        // operations already in startedOperations.
                        this.HandleOperationsReadyToStart();

                        break;
                    case OperationState.Cancelled:
                        // An operation that is already cancelled when the sequence reaches it is
                        // rejected with an exception.
                        throw new OperationFrameworkException("Unexpected operation state: Shared operation cancellation violation.");
                    default:
                        throw new OperationFrameworkException(string.Format("Unexpected operation state: {0}", observableOperation.Cookie.OperationState.ToString()));
                }
            }
        }

        /// <summary>
        /// Example: with startedOperations {A} and a ready set {A, B}, only B is handled, and both
        /// end up in startedOperations.
        /// </summary>
        private void HandleOperationsReadyToStart()
        {
            var operationsReadyToStart = this.operationDependencies.GetOperationsReadyToStart();
            var newlyStartedOperations = operationsReadyToStart.Except(this.startedOperations).ToArray();

            // The set is updated before handling, so nested calls made while handling already see
            // these operations as started.
            this.startedOperations.UnionWith(operationsReadyToStart);

            foreach (var operation in newlyStartedOperations)
            {
                this.HandleOperation(operation);
            }
        }

        /// <summary>
        /// The operation must be looked up before FinishOperation removes it from the dependency
        /// set, because the lookup only searches that set.
        /// </summary>
        private void CurrentOperationStateChanged(object sender, EventArgs e)
        {
            var cookie = sender as OperationStateCookie;
            ObservableOperation observableOperation = this.GetOperationByCookie(cookie);

            switch (cookie.OperationState)
            {
                case OperationState.Cancelled:
                case OperationState.Failed:
                    // A cancelled or failed operation puts the whole sequence into cancellation.
                    // Remaining started operations are reported as cancelling, and newly ready
                    // ones are reported instead of started.
                    this.cancellationPending = true;
                    this.FinishOperation(observableOperation);
                    this.CancelCurrentOperations();
                    this.HandleOperationsReadyToStart();
                    break;
                case OperationState.Completed:
                    this.FinishOperation(observableOperation);
                    this.HandleOperationsReadyToStart();
                    break;
            }
        }

        /// <summary>
        /// Unsubscribing first stops later state changes of this operation from reaching the
        /// sequence. The removal comes last, so the next GetOperationsReadyToStart call no longer
        /// sees it.
        /// </summary>
        private void FinishOperation(ObservableOperation operation)
        {
            this.Unsubscribe(operation);
            this.OnOperationFinished(operation);
            this.operationDependencies.Remove(operation);
        }

        private void Unsubscribe(ObservableOperation operation)
        {
            operation.Cookie.OperationStateChanged -= this.CurrentOperationStateChanged;
        }

        private void Subscribe(ObservableOperation operation)
        {
            operation.Cookie.OperationStateChanged += this.CurrentOperationStateChanged;
        }

        private void OnOperationCancelling(ObservableOperation operation)
        {
            if (this.OperationCancelling != null)
            {
                this.OperationCancelling(this, new OperationEventArgs(operation));
            }
        }

        private void OnOperationFinished(ObservableOperation operation)
        {
            if (this.OperationFinished != null)
            {
                this.OperationFinished(this, new OperationEventArgs(operation));
            }
        }

        /// <summary>
        /// Only operations still in the dependency set are searched, so an operation that was
        /// already removed raises OperationFrameworkException.
        /// </summary>
        private ObservableOperation GetOperationByCookie(OperationStateCookie cookie)
        {
            foreach (var operation in this.operationDependencies)
            {
                if (operation.Cookie == cookie)
                {
                    return operation;
                }
            }

            throw new OperationFrameworkException("Operation not found.");
        }
    }

    /// <summary>
    /// Carries one OperationProgress value, fixed at construction.
    /// </summary>
    public class ProgressChangedEventArgs : EventArgs
    {
        public ProgressChangedEventArgs(OperationProgress progress)
        {
            this.Progress = progress;
        }
        public OperationProgress Progress { get; private set; }
    }
}
