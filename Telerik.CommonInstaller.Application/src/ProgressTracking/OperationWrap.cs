/*
 * Wraps one operation cookie for progress tracking. It listens to the cookie's state and progress
 * events, copies the message, the percentage and the determinate flag into its own properties, and
 * raises change events only when a copied value differs. State, title and operation type are read
 * live from the cookie rather than copied. Handlers live in an EventHandlerList keyed by
 * per-instance objects. Dispose detaches the wrap from the cookie, and until then the cookie's
 * event subscriptions keep the wrap reachable and updating.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Telerik.CommonInstaller.Application.DataModel;
using Telerik.CommonInstaller.Application.Helpers.OperationMetadata;
using Telerik.OperationFramework.Interfaces;
using Telerik.OperationFramework.Operation;

namespace Telerik.CommonInstaller.Application.ProgressTracking
{
    public class OperationWrap : IDisposable
    {
        private IOperationStateCookie cookie;
        private IOperationSequenceCookie sequenceCookie;
        /// <summary>
        /// Holds the handlers for all four events, each looked up by its own key object below.
        /// </summary>
        private EventHandlerList events = new EventHandlerList();

        private object progressDeterminateChangedEventKey = new object();
        private object progressPercentageChangedEventKey = new object();
        private object progressMessageChangedEventKey = new object();
        private object operationStateChangedEventKey = new object();

        private string progressMessage;
        private int progressPercentage;
        private bool progressDeterminate;

        public OperationWrap(IOperationStateCookie cookie, IOperationSequenceCookie sequenceCookie, ProductVersion product)
        {
            // The tag must be a TrackableOperationTag because OperationType casts it, so other
            // tags, or none, throw here instead of later.
            if (cookie.Tag == null || !(cookie.Tag is TrackableOperationTag))
            {
                throw new InvalidOperationException(
                    string.Format("{0} only supports trackable cookies.", this.GetType()));
            }

            this.Product = product;
            this.cookie = cookie;
            this.sequenceCookie = sequenceCookie;

            // Starts as determinate until a progress update says otherwise.
            this.progressDeterminate = true;

            // The wrap receives cookie events from this point until Dispose.
            this.cookie.OperationStateChanged += this.Cookie_OperationStateChanged;
            this.cookie.OperationProgressChanged += this.Cookie_OperationProgressChanged;
        }

        protected IOperationStateCookie Cookie
        {
            get
            {
                return this.cookie;
            }
        }

        public void Dispose()
        {
            this.cookie.OperationProgressChanged -= this.Cookie_OperationProgressChanged;
            this.cookie.OperationStateChanged -= this.Cookie_OperationStateChanged;
        }

        /// <summary>
        /// Equality is by cookie, using the cookie's Equals, so two wraps around the same cookie
        /// count as one operation. An empty sequence gives false.
        /// </summary>
        public bool CheckForEqualOperation(IEnumerable<OperationWrap> operations)
        {
            if (operations.Any(o => o.cookie.Equals(this.cookie)))
            {
                return true;
            }

            return false;
        }

        protected virtual void UpdateProgress()
        {
            // The message is copied before the percentage, so message handlers run first.
            this.ProgressMessage = this.cookie.OperationProgress.ProgressMessage;

            if (this.cookie.OperationProgress is DeterminateOperationProgress)
            {
                this.ProgressDeterminate = true;
                this.ProgressPercentage = ((DeterminateOperationProgress)this.cookie.OperationProgress).ProgressPercentage;
            }
            else
            {
                // For indeterminate progress the last percentage is kept unchanged.
                this.ProgressDeterminate = false;
            }
        }

        private void Cookie_OperationProgressChanged(object sender, EventArgs e)
        {
            this.UpdateProgress();
        }

        private void Cookie_OperationStateChanged(object sender, EventArgs e)
        {
            var senderCookie = sender as IOperationStateCookie;
            // For a finished, failed or blocked state, the message is cleared and the percentage
            // is forced to 100 before the state event. Subscribers therefore see these values, and
            // the change events they raise, ahead of the state change.
            if (senderCookie != null && this.CheckOperationFinished(senderCookie))
            {
                this.ProgressMessage = string.Empty;
                this.ProgressPercentage = 100;
            }
            // Raised for every state change, whether or not the operation has finished.
            this.RaiseOperationStateChanged();
        }

        private bool CheckOperationFinished(IOperationStateCookie cookie)
        {
            return cookie.OperationState == OperationState.FinishedFailed ||
                   cookie.OperationState == OperationState.FinishedSuccessfully ||
                   cookie.OperationState == OperationState.Blocked;
        }

        public virtual event EventHandler ProgressDeterminateChanged
        {
            add
            {
                events.AddHandler(progressDeterminateChangedEventKey, value);
            }
            remove
            {
                events.RemoveHandler(progressDeterminateChangedEventKey, value);
            }
        }

        public virtual event EventHandler ProgressPercentageChanged
        {
            add
            {
                events.AddHandler(progressPercentageChangedEventKey, value);
            }
            remove
            {
                events.RemoveHandler(progressPercentageChangedEventKey, value);
            }
        }

        public virtual event EventHandler ProgressMessageChanged
        {
            add
            {
                events.AddHandler(progressMessageChangedEventKey, value);
            }
            remove
            {
                events.RemoveHandler(progressMessageChangedEventKey, value);
            }
        }

        public virtual event EventHandler OperationStateChanged
        {
            add
            {
                events.AddHandler(operationStateChangedEventKey, value);
            }
            remove
            {
                events.RemoveHandler(operationStateChangedEventKey, value);
            }
        }

        public bool ProgressDeterminate
        {
            get
            {
                return this.progressDeterminate;
            }
            private set
            {
                if (this.progressDeterminate == value)
                {
                    return;
                }

                this.progressDeterminate = value;
                this.RaiseProgressDeterminateChanged();
            }
        }

        /// <summary>
        /// The property setters assign and raise only on a real change. For example, setting 40
        /// twice raises ProgressPercentageChanged once.
        /// </summary>
        public virtual int ProgressPercentage
        {
            get
            {
                return this.progressPercentage;
            }
            private set
            {
                if (this.progressPercentage == value)
                {
                    return;
                }

                this.progressPercentage = value;
                this.RaiseProgressPercentageChanged();
            }
        }

        public virtual string ProgressMessage
        {
            get
            {
                return this.progressMessage;
            }
            private set
            {
                if (this.progressMessage == value)
                {
                    return;
                }

                this.progressMessage = value;

                this.RaiseProgressMessageChanged();
            }
        }

        public virtual ProductVersion Product { get; private set; }

        /// <summary>
        /// Read from the cookie on each access, so it can already show a new state before this wrap
        /// raises OperationStateChanged.
        /// </summary>
        public virtual OperationState OperationState
        {
            get
            {
                return this.cookie.OperationState;
            }
        }

        public TrackableOperationType OperationType
        {
            get
            {
                // Relies on the constructor's tag check for this cast.
                return ((TrackableOperationTag)this.cookie.Tag).OperationType;
            }
        }

        public string Title
        {
            get
            {
                return this.cookie.OperationTitle;
            }
        }

        private void RaiseProgressPercentageChanged()
        {
            // Looks up the combined delegate for this key, where null means there is no
            // subscriber.
            var handler = this.events[this.progressPercentageChangedEventKey] as EventHandler;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private void RaiseProgressDeterminateChanged()
        {
            var handler = this.events[this.progressDeterminateChangedEventKey] as EventHandler;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private void RaiseProgressMessageChanged()
        {
            var handler = this.events[this.progressMessageChangedEventKey] as EventHandler;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private void RaiseOperationStateChanged()
        {
            var handler = this.events[this.operationStateChangedEventKey] as EventHandler;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
