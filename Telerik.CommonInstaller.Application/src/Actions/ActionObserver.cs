/*
 * Tracks a batch of install actions until each reaches a finished state (completed, cancelled or
 * failed), adds a summary entry for each to InstallationSummary, and raises InstallationFinished
 * once none are pending. Observe summarises actions that are already finished straight away and
 * subscribes to the state changes of the rest. Action_StateChanged later moves each finishing
 * action from the pending list into the summary. The pending list also serves as the lock object,
 * so Observe, the state handler and ActionsRunning never update or read it at the same time.
 */
using System;
using System.Collections.Generic;

namespace Telerik.CommonInstaller.Application.Actions
{
    public class ActionObserver
    {
        public ActionObserver()
        {
            InstallationSummary = new InstallationSummary();
            Actions = new List<InstallActionBase>();
        }
        public event EventHandler InstallationFinished;

        public bool ActionsRunning
        {
            get
            {
                // When Observe or the state handler read this property, they already hold this
                // lock on the same thread, and re-entering it there is allowed.
                lock (this.Actions)
                    return Actions.Count > 0;
            }
        }
        public InstallationSummary InstallationSummary { get; private set; }
        internal List<InstallActionBase> Actions { get; private set; }

        public virtual void Observe(IList<InstallActionBase> actions)
        {
            lock (this.Actions)
            {
                foreach (InstallActionBase action in actions)
                {
                    if (this.CheckActionFinished(action))
                    {
                        this.InstallationSummary.Add(this.CreateActionSummary(action));
                    }
                    else
                    {
                        action.StateChanged += this.Action_StateChanged;

                        this.Actions.Add(action);
                    }
                }

                // The event is raised here only if the passed list is non-empty and nothing is
                // left pending. For example, it fires when every passed action had already
                // finished and no earlier batch is still running. An empty list raises nothing.
                if (actions.Count > 0 && this.ActionsRunning == false)
                {
                    this.RaiseInstallationFinished();
                }
            }
        }

        protected bool CheckActionFinished(InstallActionBase action)
        {
            return action.ActionState == ActionState.Completed || action.ActionState == ActionState.Cancelled || action.ActionState == ActionState.Failed;
        }
        protected ActionSummary CreateActionSummary(InstallActionBase action)
        {
            if (!this.CheckActionFinished(action))
                throw new InvalidOperationException("Can not create summary when action is in progress.");

            ActionSummary.ActionType actionType;

            // Update actions are counted as installs in the summary.
            if (action is InstallAction || action is UpdateAction)
                actionType = ActionSummary.ActionType.Install;
            else if (action is UninstallAction)
                actionType = ActionSummary.ActionType.Uninstall;
            else
                actionType = ActionSummary.ActionType.Other;

            if (action.ActionState == ActionState.Failed)
                return new ActionSummary(action.Product, Helpers.FinishState.Failed, action.ErrorInfo, actionType);
            else if (action.ActionState == ActionState.Cancelled)
                return new ActionSummary(action.Product, Helpers.FinishState.Cancelled, action.ErrorInfo, actionType);

            return new ActionSummary(action.Product, Helpers.FinishState.Success, action.ErrorInfo, actionType);
        }

        void Action_StateChanged(object sender, EventArgs args)
        {
            InstallActionBase action;

            lock (this.Actions)
            {
                action = sender as InstallActionBase;
                // State changes that do not finish the action are ignored. A finished action is
                // summarised and removed before the pending check, so the last action to finish
                // triggers the event.
                if (this.CheckActionFinished(action))
                {
                    this.InstallationSummary.Add(this.CreateActionSummary(action));
                    this.Actions.Remove(action);

                    if (this.ActionsRunning == false)
                        this.RaiseInstallationFinished();
                }
            }
        }
        private void RaiseInstallationFinished()
        {
            // Both callers invoke this while holding the lock on Actions, so handlers run inside
            // that lock.
            if (InstallationFinished != null)
                InstallationFinished(this, EventArgs.Empty);
        }
    }
}
