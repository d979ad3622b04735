/*
 * Turns the state and progress of one install action into display values (a percentage, an
 * indeterminate flag and a status text) and into separate events for completion, failure,
 * cancellation and other changes. The constructor subscribes to the action's state changes. It
 * also wraps the action in a ProgressTracker limited to that single action, whose download and
 * installation progress events update the display values before StateChanged is raised. Consumers
 * read the properties when StateChanged fires.
 */
using System;
using Telerik.CommonInstaller.Application.ProgressTracking;

namespace Telerik.CommonInstaller.Application.Actions
{
    public class ActionProgress
    {
        private readonly ProgressTracker progressTracker;
        private readonly InstallActionBase action;
        private string defaultInstallProgressText;

        public ActionProgress(InstallActionBase action, string defaultInstallProgressText)
        {
            this.action = action;
            this.action.StateChanged += this.ActionStateChanged;

            var singleActionProgressTracker = new ProgressTracker();
            singleActionProgressTracker.TrackSingleAction(action);
            this.progressTracker = singleActionProgressTracker;

            this.progressTracker.DownloadProgressChanged += this.ProgressTracker_DownloadProgressChanged;
            this.progressTracker.CurrentInstallationProgressChanged += this.ProgressTracker_CurrentInstallationProgressChanged;

            this.IsIndeterminate = false;
            // This text is shown until the tracker reports download or installation progress.
            this.ProgressText = "PENDING...";
            // Used as the status text each time installation progress is reported, because that
            // phase shows no percentage.
            this.defaultInstallProgressText = defaultInstallProgressText;
        }
        public event EventHandler StateChanged;
        public event EventHandler Completed;
        public event EventHandler<ActionFailedEventArgs> Failed;
        public event EventHandler Cancelled;

        public ActionState State { get; set; }
        public bool IsIndeterminate { get; set; }
        public string ProgressText { get; set; }
        public double ProgressPercentage { get; set; }

        protected bool CheckActionFinished()
        {
            return this.action.ActionState == ActionState.Completed || this.action.ActionState == ActionState.Cancelled || this.action.ActionState == ActionState.Failed;
        }
        private void ActionStateChanged(object sender, EventArgs e)
        {
            // Finished states map to their own events and do not raise StateChanged. Every other
            // state is forwarded as a plain StateChanged.
            switch (this.action.ActionState)
            {
                case ActionState.Completed:
                    this.RaiseCompleted();
                    break;
                case ActionState.Cancelled:
                    this.RaiseCancelled();
                    break;
                case ActionState.Failed:
                    this.RaiseFailed();
                    break;
                default:
                    this.OnStateChanged();
                    break;
            }
        }
        private void RaiseFailed()
        {
            if (this.Failed != null)
                this.Failed(this, new ActionFailedEventArgs(this.action.ErrorInfo));
        }
        private void RaiseCancelled()
        {
            if (this.Cancelled != null)
                this.Cancelled(this, new EventArgs());
        }
        private void RaiseCompleted()
        {
            if (this.Completed != null)
                this.Completed(this, new EventArgs());
        }
        private void OnStateChanged()
        {
            if (this.StateChanged != null)
                this.StateChanged(this, new EventArgs());
        }

        private void ProgressTracker_DownloadProgressChanged(object sender, EventArgs e)
        {
            // Download is the only phase with a determinate percentage, and it is taken from the
            // tracker.
            this.ProgressPercentage = this.progressTracker.DownloadProgress;
            this.IsIndeterminate = false;
            this.ProgressText = "DOWNLOADING...";

            this.OnStateChanged();
        }
        private void ProgressTracker_CurrentInstallationProgressChanged(object sender, EventArgs e)
        {
            // Installation progress switches to an indeterminate bar, while ProgressPercentage
            // keeps its last download value.
            this.IsIndeterminate = true;
            this.ProgressText = this.defaultInstallProgressText;
            this.OnStateChanged();
        }
    }
}
