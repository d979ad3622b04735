/*
 * Runs an Action on a thread-pool thread through the delegate's BeginInvoke and maps the outcome
 * onto the base lifecycle: Started right after dispatch, then Completed, or Failed carrying the
 * caught exception in ErrorDetails.
 */
using System;

namespace Telerik.OperationFramework.Operation
{
    /// <summary>
    /// Encapsulates Asynchronous operations defined with Action deleagetes.
    /// </summary>
    public class ActionOperation : OperationBase
    {
        public ActionOperation(ActionOperationStartInfo startInfo)
        {
            this.action = startInfo.Action;
            this.ignoreErrors = startInfo.IgnoreErrors;
        }

        /// <summary>
        /// Starts the operation asynchronously.
        /// </summary>
        protected override void OnStartAsync()
        {
            this.action.BeginInvoke(this.Callback, null);
            this.OnStarted();
        }

        /// <summary>
        /// Cancelling only raises Cancelled; the action that was already dispatched is not stopped
        /// here.
        /// </summary>
        protected override void OnCancelAsync()
        {
            this.OnCancelled();
        }

        /// <summary>
        /// Callback method for the start of the operation.
        /// </summary>
        private void Callback(IAsyncResult asyncResult)
        {
            // EndInvoke rethrows whatever the action threw, so errors surface in this catch; with
            // IgnoreErrors set, such an error still ends as Completed.
            try
            {
                this.action.EndInvoke(asyncResult);
            }
            catch (Exception exception)
            {
                if (ignoreErrors)
                {
                    OnCompleted();
                }
                else
                {
                    this.OnFailed(new ErrorDetails(exception));
                }

                return;
            }

            this.OnCompleted();
        }

        private System.Action action;
        private bool ignoreErrors;
    }
}
