/*
 * Starts batches of install actions and cancels them, sharing one lock between starting,
 * cancelling and the status properties. StartActions checks that the batch is not empty and then,
 * under the lock, initializes every action, registers the batch with the observer and the progress
 * tracker, and starts and records each action. CancelAllActions raises Cancelling before it takes
 * the lock, then cancels every recorded action. DialogRequested and InstallationFinished keep no
 * handlers of their own; subscriptions are passed straight to the installer's dialog handler and
 * to the observer.
 */
using System;
using System.Collections.Generic;
using Telerik.CommonInstaller.Application.Actions;
using Telerik.CommonInstaller.Application.Helpers;
using Telerik.CommonInstaller.Application.ProgressTracking;

namespace Telerik.CommonInstaller.Application.Services
{
    public class InstallationService
    {
        private readonly ActionObserver actionObserver;
        private readonly object actionsLock = new object();
        private readonly ProgressTracker progressTracker;
        private readonly ProductInstaller installer;

        /// <summary>
        /// Grows with each batch and is never cleared, so it holds every action started since
        /// construction.
        /// </summary>
        private List<InstallActionBase> startedActions;

        public InstallationService()
            : this(new ActionObserver(), new ProgressTracker(), ProductInstaller.Instance)
        {
        }

        public InstallationService(ActionObserver actionObserver, ProgressTracker progressTracker, ProductInstaller installer)
        {
            this.actionObserver = actionObserver;
            this.progressTracker = progressTracker;
            this.installer = installer;
        }

        public event EventHandler Cancelling;

        public event EventHandler<DialogRequestedEventArgs> DialogRequested
        {
            add
            {
                this.installer.DialogHandler.DialogRequested += value;
            }

            remove
            {
                this.installer.DialogHandler.DialogRequested -= value;
            }
        }

        public event EventHandler InstallationFinished
        {
            add
            {
                this.StartedActionsObserver.InstallationFinished += value;
            }

            remove
            {
                this.StartedActionsObserver.InstallationFinished -= value;
            }
        }

        public bool InstallationComplete
        {
            get
            {
                // The lock keeps this read from landing in the middle of a batch being registered
                // and started.
                lock (this.actionsLock)
                {
                    return this.StartedActionsObserver.ActionsRunning == false;
                }
            }
        }

        public InstallationSummary InstallationSummary
        {
            get
            {
                lock (this.actionsLock)
                {
                    return this.StartedActionsObserver.InstallationSummary;
                }
            }
        }

        public ProgressTracker ProgressTracker
        {
            get
            {
                return this.progressTracker;
            }
        }

        protected List<InstallActionBase> StartedActions
        {
            get
            {
                if (this.startedActions == null)
                {
                    this.startedActions = new List<InstallActionBase>();
                }

                return this.startedActions;
            }
        }

        private ActionObserver StartedActionsObserver
        {
            get
            {
                return this.actionObserver;
            }
        }

        public void StartActions(IList<InstallActionBase> actions)
        {
            // An empty batch is rejected before the lock is taken; a null list throws when Count
            // is read.
            if (actions.Count == 0)
            {
                throw new ArgumentException("At least one action is required to perform the operation.");
            }
            lock (this.actionsLock)
            {
                this.TrackAndStartActions(actions);
            }
        }

        public void CancelAllActions()
        {
            // Raised outside the lock, so Cancelling handlers run even while a batch is still
            // starting.
            this.RaiseCancelling();

            lock (this.actionsLock)
            {
                this.CancelActions();
            }
        }

        /// <summary>
        /// All actions are initialized and handed to the observer and tracker before any of them
        /// starts, so both are attached before anything runs. If one Start throws, the actions
        /// after it are neither started nor recorded.
        /// </summary>
        protected virtual void TrackAndStartActions(IList<InstallActionBase> actions)
        {
            foreach (InstallActionBase action in actions)
            {
                action.Initialize();
            }

            this.actionObserver.Observe(actions);

            this.progressTracker.Track(actions);

            foreach (InstallActionBase action in actions)
            {
                action.Start();
                this.StartedActions.Add(action);
            }
        }

        /// <summary>
        /// Covers actions from earlier batches as well, because StartedActions is never emptied.
        /// </summary>
        protected virtual void CancelActions()
        {
            foreach (InstallActionBase action in this.StartedActions)
            {
                action.Cancel();
            }
        }

        private void RaiseCancelling()
        {
            if (this.Cancelling != null)
            {
                this.Cancelling(this, EventArgs.Empty);
            }
        }
    }
}
