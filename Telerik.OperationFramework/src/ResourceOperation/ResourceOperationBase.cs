/*
 * Adds a resource-pool step before an operation's work. Starting marks the operation suspended and
 * asks the pool for a token on another thread, and the work begins only when the token arrives. A
 * lock and three flags keep cancellation, acquisition and finishing consistent. Work cancelled
 * before the token arrived is never started, and the token is released when the operation
 * finishes.
 */
using System;
using Telerik.OperationFramework.Operation;

namespace Telerik.OperationFramework.ResourceOperation
{
    public abstract class ResourceOperationBase : OperationBase
    {
        private IResourcePool resourcePool;

        private object workLock = new object();
        private bool cancelledBeforeWork;
        private bool working;

        private object resourceToken;
        private bool cancelled;

        protected abstract void OnWorkScheduled();

        protected abstract void OnStartWork();

        protected abstract void OnCancelWork();

        protected abstract void OnFinishWork();

        public ResourceOperationBase(IResourcePool resourcePool)
        {
            this.resourcePool = resourcePool;
        }

        protected override void OnStartAsync()
        {
            Action acquireResource = () => this.resourcePool.RequestResource(this.OnAcquired);
            AsyncCallback acquisitionCompleted = new AsyncCallback((IAsyncResult r) =>
            {
                try
                {
                    // EndInvoke rethrows anything RequestResource threw, and that exception is
                    // reported as a failure.
                    acquireResource.EndInvoke(r);
                }
                catch (Exception e)
                {
                    this.OnFailed(new ErrorDetails(e));
                }
            });

            this.OnSuspended();
            acquireResource.BeginInvoke(acquisitionCompleted, null);
            // Runs right after the request is dispatched, so it may run before or after
            // OnAcquired.
            this.OnWorkScheduled();
        }

        protected override void OnFinish()
        {
            lock (workLock)
            {
                this.OnFinishWork();
                this.working = false;
            }

            // Stays null until OnAcquired has stored a token, so finishing without one releases
            // nothing.
            if (resourceToken != null)
            {
                this.resourcePool.ReleaseResource(this.resourceToken);
            }
        }

        protected void OnAcquired(object token)
        {
            this.OnStarted();
            this.resourceToken = token;

            lock (workLock)
            {
                if (cancelledBeforeWork)
                {
                    // Cancellation came first, so the token is released through OnFinish without
                    // starting work. OnFinish takes workLock again, which Monitor allows on the
                    // same thread.
                    this.OnFinish();
                }
                else
                {
                    this.OnStartWork();
                    this.working = true;
                }
            }
        }

        protected override void OnCancelAsync()
        {
            lock (workLock)
            {
                // Repeated cancellation is ignored.
                if (cancelled)
                {
                    return;
                }

                if (working)
                {
                    OnCancelWork();
                    working = false;
                }
                else
                {
                    cancelledBeforeWork = true;
                    OnCancelled();
                }

                cancelled = true;
            }
        }
    }
}
