/*
 * Aggregates a set of wrapped operations into one overall percentage, one progress message and
 * completed/total counts, raising ProgressChanged whenever one of these values changes. Operations
 * enter through Add while still Created. The tracker then subscribes to each wrap's events and
 * moves the wrap in and out of the running collection as its state changes. Every state change
 * recomputes the counts, the message and the percentage in that order, while percentage and
 * message events from a wrap refresh only the matching value. Subclasses override the percentage
 * and message calculations.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using Telerik.OperationFramework.Interfaces;

namespace Telerik.CommonInstaller.Application.ProgressTracking
{
    internal class OperationTracker
    {
        /// <summary>
        /// Message shown once every tracked operation has finished, failed or been blocked.
        /// </summary>
        internal const string DoneMessage = "Done.";

        /// <summary>
        /// Guards the running collection, and subclasses take it through RunningOperationsLock when
        /// they read that collection. The operations list itself is not locked.
        /// </summary>
        private readonly object runningOperationsLock = new object();
        private readonly List<OperationWrap> operations;
        /// <summary>
        /// Observable, so listeners get collection change notifications as operations start and
        /// stop running.
        /// </summary>
        private readonly ObservableCollection<OperationWrap> runningOperations;
        private string progressMessage = string.Empty;
        private double porgressPercentage;
        private int totalOperationsCount;
        private int completedOperationsCount;

        public OperationTracker()
        {
            this.operations = new List<OperationWrap>();
            this.runningOperations = new ObservableCollection<OperationWrap>();
        }

        public event EventHandler ProgressChanged;

        /// <summary>
        /// Each setter in this class raises ProgressChanged only when the value actually changes,
        /// so a single update can raise several events or none.
        /// </summary>
        public string ProgressMessage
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
                this.RaiseProgressChanged();
            }
        }

        public double ProgressPercentage
        {
            get
            {
                return this.porgressPercentage;
            }
            protected set
            {
                if (this.porgressPercentage == value)
                {
                    return;
                }

                this.porgressPercentage = value;
                this.RaiseProgressChanged();
            }
        }

        public int TotalOperationsCount
        {
            get
            {
                return this.totalOperationsCount;
            }
            protected set
            {
                if (this.totalOperationsCount == value)
                {
                    return;
                }

                this.totalOperationsCount = value;
                this.RaiseProgressChanged();
            }
        }

        public int CompletedOperationsCount
        {
            get
            {
                return this.completedOperationsCount;
            }
            protected set
            {
                if (this.completedOperationsCount == value)
                {
                    return;
                }

                this.completedOperationsCount = value;
                this.RaiseProgressChanged();
            }
        }

        /// <summary>
        /// Inside this class the collection is changed only under RunningOperationsLock.
        /// </summary>
        public ObservableCollection<OperationWrap> RunningOperations
        {
            get
            {
                return this.runningOperations;
            }
        }

        protected List<OperationWrap> Operations
        {
            get
            {
                return this.operations;
            }
        }

        protected object RunningOperationsLock
        {
            get
            {
                return this.runningOperationsLock;
            }
        }

        /// <summary>
        /// Only Created operations are accepted, and anything else throws. A wrap whose cookie is
        /// already tracked is ignored without a recalculation.
        /// </summary>
        public virtual void Add(OperationWrap operationWrap)
        {
            if (operationWrap.OperationState != OperationState.Created)
            {
                throw new InvalidOperationException(
                    string.Format("{0} only supports tracking operations with a \"{1}\" operation state",
                                  this.GetType(),
                                  OperationState.Created));
            }

            if (this.CheckOperationTracked(operationWrap))
            {
                return;
            }

            // Tracking happens before the update so the new operation counts in the totals. For
            // example, adding a third operation to two finished ones drops the base percentage
            // from 100 to about 66.7.
            this.TrackOperation(operationWrap);
            this.UpdateProgress();
        }

        /// <summary>
        /// Finished operations count in full, and running ones count by their share of their own
        /// percentage. Example: with 4 operations, 2 finished and 1 running at 50, the result is 2
        /// / 4 * 100 + 50 / 4 = 62.5. Operations that are neither finished nor running add nothing.
        /// </summary>
        protected virtual double CalculateProgressPercentage()
        {
            int completeOperationsCount = this.GetCompleteOperations().Count;

            lock (this.RunningOperationsLock)
            {
                return
                    ((double)completeOperationsCount / (double)this.operations.Count) * 100 +
                    this.RunningOperations.Sum(o => (double)o.ProgressPercentage / (double)this.operations.Count);
            }
        }

        /// <summary>
        /// Joins the titles of running operations with ", " and returns null when none is running.
        /// </summary>
        protected virtual string AggregateProgressMessages()
        {
            lock (this.RunningOperationsLock)
            {
                if (this.RunningOperations.Count == 0)
                {
                    return null;
                }

                var progressMessageBuilder = new StringBuilder();

                foreach (OperationWrap operationWrap in this.RunningOperations)
                {
                    progressMessageBuilder.Append(operationWrap.Title);
                    progressMessageBuilder.Append(", ");
                }
                // Removes the final separator.
                progressMessageBuilder.Remove(progressMessageBuilder.Length - 2, 2);
                return progressMessageBuilder.ToString();
            }
        }

        protected virtual void OnOperationStateChanged(OperationWrap operationWrap)
        {
            // A finished wrap leaves the running set, and the tracker unsubscribes from it, so
            // later events from that wrap no longer change progress.
            if (this.CheckOperationFinished(operationWrap))
            {
                this.RemoveFromRunningOperations(operationWrap);
                operationWrap.ProgressPercentageChanged -= this.OperationWrap_ProgressPercentageChanged;
                operationWrap.ProgressMessageChanged -= this.OperationWrap_ProgressMessageChanged;
                operationWrap.OperationStateChanged -= this.OperationWrap_OperationStateChanged;
            }
            else if (this.CheckOperationRunning(operationWrap))
            {
                this.AddToRunningOperations(operationWrap);
            }

            // Recalculates after every state change, including states that are neither finished
            // nor running.
            this.UpdateProgress();
        }

        protected virtual void UpdateProgressPercentage()
        {
            this.ProgressPercentage = this.CalculateProgressPercentage();
        }

        protected void RaiseProgressChanged()
        {
            if (this.ProgressChanged != null)
            {
                this.ProgressChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Finished includes failed and blocked operations, so these count as complete in every
        /// percentage.
        /// </summary>
        protected IList<OperationWrap> GetCompleteOperations()
        {
            return this.operations.Where(o => this.CheckOperationFinished(o))
                                  .ToList();
        }

        /// <summary>
        /// Runs the counts first, then the message, then the percentage, and each step may raise
        /// ProgressChanged on its own.
        /// </summary>
        private void UpdateProgress()
        {
            this.UpdateOperationsCounts();
            this.UpdateProgressMessage();
            this.UpdateProgressPercentage();
        }

        private void UpdateOperationsCounts()
        {
            this.TotalOperationsCount = this.Operations.Count;
            this.CompletedOperationsCount = this.Operations.Where(o => this.CheckOperationFinished(o))
                                               .Count();
        }

        private bool CheckOperationTracked(OperationWrap operationWrap)
        {
            return operationWrap.CheckForEqualOperation(this.operations);
        }

        private void TrackOperation(OperationWrap operationWrap)
        {
            // Subscribes only while the operation is unfinished, so a Created operation passed in
            // by Add gets its handlers attached.
            if (!this.CheckOperationFinished(operationWrap))
            {
                operationWrap.ProgressPercentageChanged += this.OperationWrap_ProgressPercentageChanged;
                operationWrap.ProgressMessageChanged += this.OperationWrap_ProgressMessageChanged;
                operationWrap.OperationStateChanged += this.OperationWrap_OperationStateChanged;
            }
            this.operations.Add(operationWrap);

            // An operation that is already running when it is added enters the running set at once
            // instead of waiting for a state event.
            if (this.CheckOperationRunning(operationWrap))
            {
                this.AddToRunningOperations(operationWrap);
            }
        }

        private void UpdateProgressMessage()
        {
            // All finished takes priority over any running message. An empty list also counts as
            // all finished.
            if (this.CheckAllOperationsFinished())
            {
                this.ProgressMessage = DoneMessage;
                return;
            }

            // Sets null when nothing is running.
            this.ProgressMessage = this.AggregateProgressMessages();
        }

        private void OperationWrap_OperationStateChanged(object sender, EventArgs e)
        {
            this.OnOperationStateChanged(sender as OperationWrap);
        }

        private void RemoveFromRunningOperations(OperationWrap operationWrap)
        {
            lock (this.RunningOperationsLock)
            {
                // The Contains checks make removal and addition idempotent, so repeated state
                // events neither duplicate entries nor fail.
                if (this.RunningOperations.Contains(operationWrap))
                {
                    this.RunningOperations.Remove(operationWrap);
                }
            }
        }

        private void AddToRunningOperations(OperationWrap operationWrap)
        {
            lock (this.RunningOperationsLock)
            {
                if (!this.RunningOperations.Contains(operationWrap))
                {
                    this.RunningOperations.Add(operationWrap);
                }
            }
        }

        private void OperationWrap_ProgressPercentageChanged(object sender, EventArgs args)
        {
            this.UpdateProgressPercentage();
        }

        private bool CheckAllOperationsFinished()
        {
            foreach (OperationWrap o in this.Operations)
            {
                if (!this.CheckOperationFinished(o))
                {
                    return false;
                }
            }

            return true;
        }

        private void OperationWrap_ProgressMessageChanged(object sender, EventArgs args)
        {
            this.UpdateProgressMessage();
        }

        private bool CheckOperationRunning(OperationWrap operationWrap)
        {
            return operationWrap.OperationState == OperationState.Running;
        }

        private bool CheckOperationFinished(OperationWrap operationWrap)
        {
            return operationWrap.OperationState == OperationState.FinishedFailed ||
                   operationWrap.OperationState == OperationState.FinishedSuccessfully ||
                   operationWrap.OperationState == OperationState.Blocked;
        }
    }
}
