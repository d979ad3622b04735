/*
 * Reports installation progress by whole operations, so the percentage counts only finished
 * operations and ignores the partial progress of running ones. After each state change it also
 * computes a pending percentage, published through its own event, that leaves out uninstallations
 * and counts running installs as if they were done. The message is a title only when exactly one
 * operation is running.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.CommonInstaller.Application.Helpers.OperationMetadata;

namespace Telerik.CommonInstaller.Application.ProgressTracking
{
    internal class InstallationOperationTracker : OperationTracker
    {
        private double pendingProgressPercentage;

        public event EventHandler PendingProgressPercentageChanged;

        public double PendingProgressPercentage
        {
            get
            {
                return this.pendingProgressPercentage;
            }
            set
            {
                // Unlike the base properties, this setter raises its event on every assignment,
                // even when the value has not changed.
                this.pendingProgressPercentage = value;
                this.RaisePendingProgressPercentageChanged();
            }
        }

        protected override double CalculateProgressPercentage()
        {
            int completeOperationsCount = this.GetCompleteOperations().Count;
            int totalOperationsCount = this.Operations.Count;

            // Example: 3 of 4 operations finished gives 75, whatever the running operation
            // reports.
            double progressPercentage = ((double)completeOperationsCount / (double)totalOperationsCount) * 100;

            return progressPercentage;
        }

        protected override string AggregateProgressMessages()
        {
            lock (this.RunningOperationsLock)
            {
                // With two or more operations running there is no single title, so null is
                // returned, the same as when none is running.
                if (this.RunningOperations.Count == 0 || this.RunningOperations.Count > 1)
                {
                    return null;
                }

                return this.RunningOperations[0].Title;
            }
        }

        protected override void OnOperationStateChanged(OperationWrap operationWrap)
        {
            base.OnOperationStateChanged(operationWrap);
            // Runs after the base handler, so the running set already reflects the new state.
            this.UpdateTentativeInstallationProgress();
        }

        private void UpdateTentativeInstallationProgress()
        {
            var tentativeInstallationsOperations = this.FilterOperations(this.GetCompleteOperations());
            var tentativeInstallationsRunningOperations = this.FilterOperations(this.RunningOperations);
            var allTentativeInstallationsOperations = this.FilterOperations(this.Operations);
            // Example: among 4 non-uninstall operations, 1 finished and 1 running give (1 + 1) / 4
            // * 100 = 50.
            var result = (tentativeInstallationsOperations.Count + tentativeInstallationsRunningOperations.Count) / (double) allTentativeInstallationsOperations.Count*100;

            this.PendingProgressPercentage = result;
        }

        private void RaisePendingProgressPercentageChanged()
        {
            if (this.PendingProgressPercentageChanged != null)
            {
                this.PendingProgressPercentageChanged(this, EventArgs.Empty);
            }
        }

        private IList<OperationWrap> FilterOperations( IEnumerable<OperationWrap> operations)
        {
            return operations.Where(o => o.OperationType != TrackableOperationType.Uninstallation).ToList();
        }
    }
}
