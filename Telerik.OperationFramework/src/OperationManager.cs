using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.OperationFramework.Interfaces;
using Telerik.OperationFramework.Operation;

namespace Telerik.OperationFramework
{
    /// <summary>
    /// Manages operations.
    /// </summary>
    public class OperationManager
    {
        /// <summary>
        /// QueuedOperations maps each start info to its operation; SharedOperations counts how
        /// often an operation has been reused.
        /// </summary>
        public OperationManager()
        {
            this.QueuedOperations = new Dictionary<OperationStartInfoBase, ObservableOperation>();
            this.SharedOperations = new Dictionary<ObservableOperation, int>();
        }

		/// <summary>
        /// Gets or sets dictionary of all pending, running and finished operations.
        /// </summary>
        protected Dictionary<OperationStartInfoBase, ObservableOperation> QueuedOperations { get; private set; }

		/// <summary>
        /// Gets or sets dictionary of shared operations.
        /// </summary>
		protected Dictionary<ObservableOperation, int> SharedOperations { get; set; }

        /// <summary>
        /// Queues a sequence of operations for execution in sequential order (one by one, in the specified sequence).
        /// </summary>
        /// <param name="operationInfos">Sequence of <see cref="OperationStartInfoBase"/> objects that should be started in sequential order.</param>
        public IOperationSequenceCookie QueueSequence(IOperationInfoDependencies operationInfos)
        {
            // Every info is first resolved to an existing or new operation, and an info equal to
            // one already queued reuses it. Two equal infos in the same sequence make
            // Dictionary.Add throw ArgumentException.
            var sequenceOperations = new Dictionary<OperationStartInfoBase, ObservableOperation>();
            foreach(OperationStartInfoBase operationInfo in operationInfos)
            {
                var observableOperation = this.GetOperation(operationInfo);
                sequenceOperations.Add(operationInfo, observableOperation);
            }

            // Dependencies are resolved only after all infos are registered, because each lookup
            // needs every key present.
            var operations = new OperationDependencies(operationInfos, sequenceOperations);

            var sequence = new OperationSequence(operations);
            // The manager handles cancelling and finishing so that shared counts and the queue
            // stay in step with the sequence.
            sequence.OperationCancelling += new EventHandler<OperationEventArgs>(this.Operation_Cancelling);
            sequence.OperationFinished += new EventHandler<OperationEventArgs>(this.Operation_Finished);

            // initialize a cookie with all operation cookies, after the sequence is queued
            var cookie = sequence.GetCookie();

            return cookie;
        }

        /// <summary>
        /// Cancels a specified operation.
        /// </summary>
        protected void CancelOperation(ObservableOperation operation)
        {
            // A shared operation is only decremented, not cancelled, so other sequences using it
            // keep running. Only an unshared operation is cancelled and removed.
            lock (this.QueuedOperations)
            lock (this.SharedOperations)
            {
                if (this.SharedOperations.ContainsKey(operation))
                {
                    this.DecrementSharedOperationsCount(operation);
                }
                else
                {
                    // Locking the operation object serializes cancellation with other code that
                    // locks the same instance.
                    lock (operation.Operation)
                    {
                        operation.Operation.CancelAsync();
                    }

                    RemoveOperation(operation);
                }
			}
        }

		/// <summary>
		/// Gets the operation that corresponds to the passed info.
		/// If the operation has already been started, it will be returned (the created operation will be added to the shared operation);
		/// otherwise a new operation is created with the help of the operation info objects (such as ActionOperationStartInfo).
		/// </summary>
        protected ObservableOperation GetOperation(OperationStartInfoBase operationInfo)
        {
			// Lookup and insert happen under one lock so two concurrent callers with equal infos
			// get the same operation.
			lock(this.QueuedOperations)
			{
				if(this.QueuedOperations.ContainsKey(operationInfo))
				{
					var existingObservableOperation = this.QueuedOperations[operationInfo];

					this.IncrementSharedOperationsCount(existingObservableOperation);

					return existingObservableOperation;
				}

                var operation = this.CreateOperation(operationInfo);
                var cookie = this.CreateOperationStateCookie(operationInfo.OperationTitle, operation);
                // Tag is copied only at creation; the Tag of a later equal info is not applied.
                cookie.Tag = operationInfo.Tag;

                var observableOperation = new ObservableOperation(operation, cookie);

                this.QueuedOperations.Add(operationInfo, observableOperation);

                return observableOperation;
			}
        }

        protected virtual OperationBase CreateOperation(OperationStartInfoBase operationStartInfo)
        {
            return operationStartInfo.CreateOperation();
        }

        protected virtual IOperationStateCookie CreateOperationStateCookie(string operationTitle, OperationBase operation)
        {
            return operation.CreateCookie(operationTitle);
        }

        /// <summary>
        /// Removes the operation from the queue of operations.
        /// </summary>
        /// <param name="observableOperation">Operation to remove.</param>
        protected void RemoveFromQueuedOperations(ObservableOperation observableOperation)
        {
			lock (this.QueuedOperations)
			{
				var keysToRemove = new List<OperationStartInfoBase>();

                // Keys are collected first because removing from a dictionary while enumerating it
                // throws.
                foreach (var kvp in this.QueuedOperations.Where(kvp => kvp.Value == observableOperation))
                {
                    keysToRemove.Add(kvp.Key);
                }

                foreach (var key in keysToRemove)
                {
                    this.QueuedOperations.Remove(key);
                }
			}         
        }

		/// <summary>
		/// Increments number of shared operations by one for the specified operation.
		/// </summary>
		protected void IncrementSharedOperationsCount(ObservableOperation operation)
		{
            lock (this.SharedOperations)
            {
                // A first increment stores 2 (added as 1, then raised by one); each later
                // increment adds one.
                if (!this.SharedOperations.ContainsKey(operation))
                {
                    this.SharedOperations.Add(operation, 1);
                }

                this.SharedOperations[operation] = this.SharedOperations[operation] + 1;
            }
		}

		/// <summary>
		/// Decrements number of shared operations by one for the specified operation.
		/// </summary>
		protected void DecrementSharedOperationsCount(ObservableOperation operation)
		{
			lock (this.SharedOperations)
			{
				if (this.SharedOperations.ContainsKey(operation))
				{
					this.SharedOperations[operation] = this.SharedOperations[operation] - 1;

					// The entry is removed when the count falls to 1, e.g. 2 after one reuse drops
					// to 1. The next cancel then cancels the operation itself.
					if (this.SharedOperations[operation] == 1)
					{
                        this.SharedOperations.Remove(operation);
				    }
			    }
			}
		}

        /// <summary>
        /// Called when an operations gets finished (successfully, if failed or cancelled).
        /// </summary>
        /// <param name="sender">Object that raised the event.</param>
        /// <param name="e">Event args.</param> 
        private void Operation_Finished(object sender, OperationEventArgs e)
        {
            // Finished operations leave both dictionaries, so a later equal info creates a fresh
            // operation.
            this.RemoveOperation(e.Operation);
        }

        /// <summary>
        /// Called when an operation is cancelling.
        /// </summary>
        /// <param name="sender">Object that raised the event.</param>
        /// <param name="e">Event args.</param> 
        private void Operation_Cancelling(object sender, OperationEventArgs e)
        {
            this.CancelOperation(e.Operation);
        }

        /// <summary>
        /// Removes the specified observable operation from the manager.
        /// </summary>
        /// <param name="observableOperation">Observabe operation to remove.</param>
        private void RemoveOperation(ObservableOperation observableOperation)
        {
            this.RemoveFromQueuedOperations(observableOperation);
            this.RemoveFromSharedOperations(observableOperation);
        }

        /// <summary>
        /// Removes operation from the collection of shared operations.
        /// </summary>
        /// <param name="observableOperation">Observable operation to remove.</param>
        private void RemoveFromSharedOperations(ObservableOperation observableOperation)
        {
			lock(this.SharedOperations)
			{
                this.SharedOperations.Remove(observableOperation);
			}           
		}
    }
}
