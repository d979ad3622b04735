/*
 * Sorts the trackable operations of install actions by type: downloads go to one tracker and every
 * other type goes to an installation tracker. It re-raises the trackers' changes as its own
 * events. The first operation in the installation tracker's running list is followed as the
 * current installation. When that list changes, the handlers move from the old operation to the
 * new one and the three current-installation events fire.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Telerik.CommonInstaller.Application.Actions;
using Telerik.CommonInstaller.Application.Helpers.OperationMetadata;

namespace Telerik.CommonInstaller.Application.ProgressTracking
{
    /// <summary>
    /// Follows the trackable operations of install actions: downloads in a download tracker, the
    /// rest in an installation tracker, and the installation running now on its own. Each value
    /// has a changed event, raised from the thread the operation reports on.
    /// </summary>
    public class ProgressTracker
    {
        /// <summary>
        /// Receives only operations of type Download; it feeds the download properties and the
        /// chunky percentage.
        /// </summary>
        private readonly DownloadOperationTracker downloadTracker = new DownloadOperationTracker();
        private readonly InstallationOperationTracker installationTracker = new InstallationOperationTracker();
        /// <summary>
        /// The running operation whose changes are forwarded, or null when none runs; only
        /// RunningInstallations_CollectionChanged assigns it, and while it is set it holds this
        /// object's three handlers.
        /// </summary>
        private OperationWrap currentInstallation;

        public ProgressTracker()
        {
            // These subscriptions are made once and are never removed in this class.
            this.downloadTracker.ProgressChanged += this.DownloadTracker_ProgressChanged;
            this.installationTracker.ProgressChanged += this.InstallationTracker_ProgressChanged;
            this.installationTracker.PendingProgressPercentageChanged += (s, e) => this.Raise(this.PendingInstallationProgressChanged);
            // Listens to changes of the running list, not of progress, in order to pick the
            // current installation.
            this.installationTracker.RunningOperations.CollectionChanged += this.RunningInstallations_CollectionChanged;
        }

        public event EventHandler DownloadProgressChanged;

        public event EventHandler ChunkyDownloadProgressChanged;

        public event EventHandler DownloadProgressMessageChanged;

        public event EventHandler InstallationProgressChanged;

        public event EventHandler PendingInstallationProgressChanged;

        public event EventHandler InstallationProgressMessageChanged;

        public event EventHandler CurrentInstallationProgressChanged;

        public event EventHandler CurrentInstallationProgressMessageChanged;

        public event EventHandler CurrentInstallationProgressDeterminateChanged;

        /// <summary>
        /// Percentage of all download bytes received.
        /// </summary>
        public double DownloadProgress
        {
            get { return this.downloadTracker.ProgressPercentage; }
        }

        public double DownloadedMegabytes
        {
            get { return this.downloadTracker.MegabytesReceived; }
        }

        public double TotalMegabytesToDownload
        {
            get { return this.downloadTracker.TotalMegabytesToReceive; }
        }

        /// <summary>
        /// Percentage of downloads finished; it moves in whole steps, one per download.
        /// </summary>
        public double ChunkyDownloadProgress
        {
            get
            {
                // With no downloads tracked the division below would be 0 / 0, which in double
                // arithmetic gives NaN, so 0 is returned instead.
                if (this.downloadTracker.TotalOperationsCount == 0)
                {
                    return 0;
                }

                // Example: 1 of 3 downloads completed gives 100.0 * 1 / 3 = 33.33; the 100.0 comes
                // first so the sum is done in doubles, whereas 1 / 3 in integers would be 0.
                return 100.0 * this.downloadTracker.CompletedOperationsCount / this.downloadTracker.TotalOperationsCount;
            }
        }

        public string DownloadProgressMessage
        {
            get { return this.downloadTracker.ProgressMessage; }
        }

        public double InstallationProgress
        {
            get { return this.installationTracker.ProgressPercentage; }
        }

        public double PendingInstallationProgress
        {
            get { return this.installationTracker.PendingProgressPercentage; }
        }

        public string InstallationProgressMessage
        {
            get { return this.installationTracker.ProgressMessage; }
        }

        public int TotalInstallOperationsCount
        {
            get { return this.installationTracker.TotalOperationsCount; }
        }

        public int CompletedInstallOperationsCount
        {
            get { return this.installationTracker.CompletedOperationsCount; }
        }

        public double CurrentInstallationProgress
        {
            get
            {
                // Read into a local so the null check and the read see the same operation even if
                // the field is reassigned in between.
                var current = this.currentInstallation;
                return current == null ? 0 : current.ProgressPercentage;
            }
        }

        public string CurrentInstallationProgressMessage
        {
            get
            {
                var current = this.currentInstallation;
                return current == null ? null : current.ProgressMessage;
            }
        }

        public bool CurrentInstallationProgressDeterminate
        {
            get
            {
                var current = this.currentInstallation;
                // With nothing running this reads true (determinate), while the percentage reads 0
                // and the message reads null.
                return current == null || current.ProgressDeterminate;
            }
        }

        /// <summary>
        /// Operations are added in the order of the actions and, within each action, in the order
        /// of its operations.
        /// </summary>
        public void Track(IList<InstallActionBase> actions)
        {
            foreach (var action in actions)
            {
                this.TrackSingleAction(action);
            }
        }

        public void TrackSingleAction(InstallActionBase action)
        {
            foreach (var operation in action.TrackableOperaions)
            {
                // Every type other than Download goes to the installation tracker.
                if (operation.OperationType == TrackableOperationType.Download)
                {
                    this.downloadTracker.Add(operation);
                }
                else
                {
                    this.installationTracker.Add(operation);
                }
            }
        }

        private void DownloadTracker_ProgressChanged(object sender, EventArgs e)
        {
            // One download change raises all three events, though the chunky value only moves when
            // a download completes and the message may be unchanged.
            this.Raise(this.DownloadProgressChanged);
            this.Raise(this.ChunkyDownloadProgressChanged);
            this.Raise(this.DownloadProgressMessageChanged);
        }

        private void InstallationTracker_ProgressChanged(object sender, EventArgs e)
        {
            this.Raise(this.InstallationProgressChanged);
            this.Raise(this.InstallationProgressMessageChanged);
        }

        /// <summary>
        /// The first running installation becomes the current one; its own changes are passed on
        /// until another one takes its place.
        /// </summary>
        private void RunningInstallations_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // FirstOrDefault gives null when nothing is running, which clears the current
            // installation below.
            var running = this.installationTracker.RunningOperations.FirstOrDefault();
            // The same operation is still first, or there is still none, so its handlers are
            // already attached; attaching them again would forward each change twice.
            if (running == this.currentInstallation)
            {
                return;
            }

            // The old operation is detached first; otherwise its later changes would keep raising
            // the current-installation events after it stopped being current.
            if (this.currentInstallation != null)
            {
                this.currentInstallation.ProgressPercentageChanged -= this.CurrentInstallation_ProgressPercentageChanged;
                this.currentInstallation.ProgressMessageChanged -= this.CurrentInstallation_ProgressMessageChanged;
                this.currentInstallation.ProgressDeterminateChanged -= this.CurrentInstallation_ProgressDeterminateChanged;
            }

            this.currentInstallation = running;
            if (running != null)
            {
                running.ProgressPercentageChanged += this.CurrentInstallation_ProgressPercentageChanged;
                running.ProgressMessageChanged += this.CurrentInstallation_ProgressMessageChanged;
                running.ProgressDeterminateChanged += this.CurrentInstallation_ProgressDeterminateChanged;
            }

            // These are raised on every switch, including a switch to null, so listeners reread
            // the values, which are 0, null and true when nothing runs.
            this.Raise(this.CurrentInstallationProgressChanged);
            this.Raise(this.CurrentInstallationProgressMessageChanged);
            this.Raise(this.CurrentInstallationProgressDeterminateChanged);
        }

        private void CurrentInstallation_ProgressPercentageChanged(object sender, EventArgs e)
        {
            this.Raise(this.CurrentInstallationProgressChanged);
        }

        private void CurrentInstallation_ProgressMessageChanged(object sender, EventArgs e)
        {
            this.Raise(this.CurrentInstallationProgressMessageChanged);
        }

        private void CurrentInstallation_ProgressDeterminateChanged(object sender, EventArgs e)
        {
            this.Raise(this.CurrentInstallationProgressDeterminateChanged);
        }

        /// <summary>
        /// The handler passed in is the event's value at the call, so a null one, meaning no
        /// subscribers, is skipped instead of throwing.
        /// </summary>
        private void Raise(EventHandler handler)
        {
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
