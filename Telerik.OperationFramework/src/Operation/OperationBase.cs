/*
 * Base for asynchronous operations: subclasses implement OnStartAsync and OnCancelAsync and report
 * their lifecycle by calling the protected On* helpers, which raise internal events that state
 * cookies subscribe to. Handlers live in one EventHandlerList keyed by private per-instance key
 * objects, so each event keeps its own chain. Started, Suspended, Completed, Cancelled and Failed
 * are raised while holding a private lock, so these notifications are serialized against each
 * other, while ProgressChanged is raised without it. After the Completed, Cancelled or Failed
 * handlers return, OnFinish runs inside the same lock as a hook for subclasses.
 */
using System;
using System.ComponentModel;
using Telerik.OperationFramework.Interfaces;

namespace Telerik.OperationFramework.Operation
{
    /// <summary>
    /// Encapsulates basic asynchronous operation information, i.e. progress, start time, etc.
    /// </summary>
    public abstract class OperationBase
    {
        /// <summary>
        /// Gets or sets initial operation progress.
        /// </summary>
        public OperationProgress InitialProgress 
        { 
            // OperationStateCookie's constructor reads this once as its starting progress, so a
            // value set after the cookie exists is not seen by that cookie; later updates go
            // through OnProgressChanged.
            get
            {
                return this.progress;
            }
        
            protected set
            {
                this.progress = value;
            }
        }

        /// <summary>
        /// Starts the operation.
        /// </summary>
        internal void StartAsync()
        {
            // Only dispatches to the subclass, which has to call OnStarted itself for cookies to
            // move to Running.
            this.OnStartAsync();
        }

        internal void CancelAsync()
        {
            this.OnCancelAsync();
        }

        /// <summary>
        /// Creates the operation cookies for the current operation. Descendants may override this method and return cookies with different types.
        /// </summary>
        protected internal virtual IOperationStateCookie CreateCookie(string operationTitle)
        {
            // Constructing the cookie subscribes it to this operation's events, so it tracks every
            // later lifecycle call.
            return new OperationStateCookie(operationTitle, this);
		}
        
        #region OnMethods

        protected abstract void OnStartAsync();

        /// <summary>
        /// Empty hook, called after each Completed, Cancelled or Failed event is raised and still
        /// under syncLock.
        /// </summary>
        protected virtual void OnFinish()
        {

        }

        protected abstract void OnCancelAsync();

        protected void OnStarted()
        {
            lock (this.syncLock)
            {
                this.RaiseStarted();
            }
        }

        protected void OnSuspended()
        {
            lock (this.syncLock)
            {
                this.RaiseSuspended();
            }
        }

        /// <summary>
        /// Handlers run before OnFinish, so a subscribed cookie is already Completed and
        /// unsubscribed by the time the hook runs.
        /// </summary>
        protected void OnCompleted()
        {
            lock (this.syncLock)
            {
                this.RaiseCompleted(new EventArgs());
                this.OnFinish();
            }
        }

        protected void OnCancelled()
        {
            lock (this.syncLock)
            {
                this.RaiseCancelled(new EventArgs());
                this.OnFinish();
            }
        }

        /// <summary>
        /// The error object is passed through unchanged; cookies store it as their ErrorDetails.
        /// </summary>
        protected void OnFailed(ErrorDetails error)
        {
            lock(this.syncLock)
            {
                this.RaiseFailed(new OperationFailedEventArgs(error));
                this.OnFinish();
            }
        }

        /// <summary>
        /// Not locked, so progress handlers may run at the same time as a terminal event raised on
        /// another thread.
        /// </summary>
        protected void OnProgressChanged(OperationProgress progress)
        {
            this.RaiseProgressChanged(progress);
        }

        #endregion

        #region Events

        /// <summary>
        /// EventHandlerList combines delegates per key, so adding the same handler twice makes it
        /// run twice and each remove drops one copy.
        /// </summary>
        internal virtual event EventHandler<EventArgs> Completed
        {
            add
            {
                this.events.AddHandler(this.completedEventKey, value);
            }

            remove
            {
                this.events.RemoveHandler(this.completedEventKey, value);
            }
        }

        internal virtual event EventHandler<OperationFailedEventArgs> Failed
        {
            add
            {
                this.events.AddHandler(this.failedEventKey, value);
            }

            remove
            {
                this.events.RemoveHandler(this.failedEventKey, value);
            }
        }

        internal virtual event EventHandler<EventArgs> Cancelled
        {
            add
            {
                this.events.AddHandler(this.cancelledEventKey, value);
            }

            remove
            {
                this.events.RemoveHandler(this.cancelledEventKey, value);
            }
        }

        internal virtual event EventHandler Started
        {
            add
            {
                this.events.AddHandler(this.startedEventKey, value);
            }

            remove
            {
                this.events.RemoveHandler(this.startedEventKey, value);
            }
        }

        internal virtual event EventHandler Suspended
        {
            add
            {
                this.events.AddHandler(this.suspendedEventKey, value);
            }

            remove
            {
                this.events.RemoveHandler(this.suspendedEventKey, value);
            }    
        }

        internal virtual event EventHandler<ProgressChangedEventArgs> ProgressChanged
        {
            add
            {
                this.events.AddHandler(this.progressChangedChangedEventKey, value);
            }

            remove
            {
                this.events.RemoveHandler(this.progressChangedChangedEventKey, value);
            }
        }

        private void RaiseCompleted(EventArgs args)
        {
            // The as cast gives null when no handler was ever added under this key, which is the
            // no-subscriber case.
            var handler = this.events[this.completedEventKey] as EventHandler<EventArgs>;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        private void RaiseFailed(OperationFailedEventArgs args)
        {
            var handler = this.events[this.failedEventKey] as EventHandler<OperationFailedEventArgs>;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        private void RaiseCancelled(EventArgs args)
        {
            var handler = this.events[this.cancelledEventKey] as EventHandler<EventArgs>;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        private void RaiseStarted()
        {
            var handler = this.events[this.startedEventKey] as EventHandler;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private void RaiseSuspended()
        {
            var handler = this.events[this.suspendedEventKey] as EventHandler;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Wraps the progress in event args; cookies read it back as e.Progress and store it as
        /// their latest progress.
        /// </summary>
        private void RaiseProgressChanged(OperationProgress progress)
        {
            var args = new ProgressChangedEventArgs(progress);

            var handler = this.events[this.progressChangedChangedEventKey] as EventHandler<ProgressChangedEventArgs>;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        #endregion

        /// <summary>
        /// Private lock shared only by the state-raising On* helpers, separate from any lock
        /// callers take on the operation object itself.
        /// </summary>
        private object syncLock = new object();
        private EventHandlerList events = new EventHandlerList();

        private OperationProgress progress;

        /// <summary>
        /// Fresh key objects per instance; EventHandlerList matches keys by reference, so each
        /// event has its own handler chain.
        /// </summary>
        private object completedEventKey = new object();
        private object failedEventKey = new object();
        private object cancelledEventKey = new object();
        private object startedEventKey = new object();
        private object suspendedEventKey = new object();
        private object progressChangedChangedEventKey = new object();
    }
}
