/*
 * Keeps a running count of completed and total progress ticks and a status text from Windows
 * Installer message strings, and raises ProgressChanged with all three. OnProgressReceived parses
 * progress messages: a master reset sets the total and the direction, an action info sets how many
 * ticks each action-data message is worth, a report moves the completed ticks, and an addition
 * raises the total. OnActionDataReceived then steps the completed ticks by that amount.
 * OnActionStartReceived takes new status text when it can parse one. Each setter raises the event
 * only when its value changes, and the handlers also raise it directly.
 */
namespace Telerik.CommonInstaller.Installation.Msi.ProgressHandling
{
    using System;
    using Telerik.CommonInstaller.Installation.Helpers;
    using Telerik.CommonInstaller.Installation.Msi.ProgressHandling.MsiProgressMessages;

    internal class MsiProgressCounter : IMsiProgressCounter
    {
        /// <summary>
        /// Ticks added or removed for each action-data message. It is zero after a reset until an
        /// action info message whose third field is not 0 sets it.
        /// </summary>
        private int ticksPerActionData;

        /// <summary>
        /// Starts as Forward; only a master reset that carries a direction field changes it.
        /// </summary>
        private ProgressDirection progressDirection;

        private EventHandler<ProgressChangedEventArgs> progressChangedEventHandler;

        private int totalProgressTicks;

        private int completedProgressTicks;

        private string progressText;

        public MsiProgressCounter()
        {
            this.progressDirection = ProgressDirection.Forward;
        }

        public event EventHandler<ProgressChangedEventArgs> ProgressChanged
        {
            add
            {
                this.progressChangedEventHandler += value;
            }

            remove
            {
                this.progressChangedEventHandler -= value;
            }
        }

        public int TotalProgressTicks
        {
            get
            {
                return this.totalProgressTicks;
            }

            set
            {
                if (this.totalProgressTicks != value)
                {
                    this.totalProgressTicks = value;
                    this.OnProgressChanged();
                }
            }
        }

        public int CompletedProgressTicks
        {
            get
            {
                return this.completedProgressTicks;
            }

            set
            {
                if (this.completedProgressTicks != value)
                {
                    this.completedProgressTicks = value;
                    this.OnProgressChanged();
                }
            }
        }

        public string ProgressText
        {
            get
            {
                return this.progressText;
            }

            set
            {
                if (this.progressText != value)
                {
                    this.progressText = value;
                    this.OnProgressChanged();
                }
            }
        }

        public void OnActionDataReceived(string message)
        {
            // In the Backward direction the ticks count down, e.g. 40 completed with 5 per action
            // data becomes 35.
            if (this.progressDirection == ProgressDirection.Forward)
            {
                this.CompletedProgressTicks += this.ticksPerActionData;
            }
            else
            {
                this.CompletedProgressTicks -= this.ticksPerActionData;
            }

            this.OnProgressChanged();
        }

        public void OnActionStartReceived(string message)
        {
            string progressText;
            if (ProgressTextHelper.TryParseProgressText(message, out progressText))
            {
                this.ProgressText = progressText;
            }
        }

        public void OnProgressReceived(string message)
        {
            // Empty text is ignored here rather than reaching Parse, which throws on empty input.
            if (message == String.Empty)
            {
                return;
            }

            MsiProgressMessage progressMessage;

            try
            {
                progressMessage = MsiProgressMessage.Parse(message);
            }
            catch (FormatException)
            {
                return;
            }

            if (progressMessage is MasterResetMessage)
            {
                this.OnReset(progressMessage as MasterResetMessage);
            }
            else if (progressMessage is ActionInfoMessage)
            {
                var actionInfoMessage = progressMessage as ActionInfoMessage;
                // An action info whose third field is 0 leaves the earlier per-action-data value
                // in place.
                if (actionInfoMessage.ShouldIncrementPerActionData)
                {
                    this.ticksPerActionData = actionInfoMessage.TicksPerActionData;
                }
            }
            else if (progressMessage is ProgressReportMessage)
            {
                this.OnProgressReport(progressMessage as ProgressReportMessage);
            }
            else if (progressMessage is ProgressAdditionMessage)
            {
                // Adds to the current total, e.g. a total of 1000 plus an addition of 200 gives
                // 1200.
                this.TotalProgressTicks += (progressMessage as ProgressAdditionMessage).TotalProgressToAdd;
            }
        }

        protected void OnProgressChanged()
        {
            if (this.progressChangedEventHandler != null)
            {
                this.progressChangedEventHandler(this, new ProgressChangedEventArgs(this.CompletedProgressTicks, this.TotalProgressTicks, this.ProgressText));
            }
        }

        private void OnProgressReport(ProgressReportMessage progressReportMessage)
        {
            // Reports are ignored until a total is known, so completed ticks stay put until a
            // reset or an addition sets one.
            if (this.TotalProgressTicks == 0)
            {
                return;
            }

            if (this.progressDirection == ProgressDirection.Forward)
            {
                this.CompletedProgressTicks += progressReportMessage.CompletedProgressChange;
            }
            else
            {
                this.CompletedProgressTicks -= progressReportMessage.CompletedProgressChange;
            }

            this.OnProgressChanged();
        }

        /// <summary>
        /// Clears the per-action-data step and restarts completed ticks at the starting end for the
        /// chosen direction.
        /// </summary>
        private void OnReset(MasterResetMessage message)
        {
            this.ticksPerActionData = 0;

            // A total of 0 keeps the previous total.
            if (message.TotalProgress != 0)
            {
                this.TotalProgressTicks = message.TotalProgress;
            }

            if (message.ProgressDirection.HasValue)
            {
                this.progressDirection = (ProgressDirection)message.ProgressDirection.Value;
            }

            // E.g. a total of 1000 with direction 1 (Backward) sets completed to 1000, so a later
            // report of 50 leaves 950.
            if (this.progressDirection == ProgressDirection.Backward)
            {
                this.CompletedProgressTicks = this.TotalProgressTicks;
            }
            else
            {
                this.CompletedProgressTicks = 0;
            }
        }
    }
}
