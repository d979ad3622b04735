namespace Telerik.CommonInstaller.Installation.Helpers
{
    using System;

    /// <summary>
    /// Represents data for the progress changed event.
    /// </summary>
    public class ProgressChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ProgressChangedEventArgs" /> class.
        /// </summary>
        /// <param name="completedProgress">The completed progress.</param>
        /// <param name="totalProgress">The total progress.</param>
        /// <param name="progressText">The progress text.</param>
        public ProgressChangedEventArgs(int completedProgress, int totalProgress, string progressText)
        {
            // Values are stored unchanged. Nothing enforces completed <= total or total > 0, so a
            // percentage computed from them must handle a zero total.
            this.CompletedProgress = completedProgress;
            this.TotalProgress = totalProgress;
            this.ProgressText = progressText;
        }

        /// <summary>
        /// Gets or sets the completed progress.
        /// </summary>
        public int CompletedProgress
        {
            // These setters are public. MsiOperator forwards the counter's instance unchanged, so
            // a handler that changes them affects later subscribers.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the total progress.
        /// </summary>
        public int TotalProgress
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the progress text.
        /// </summary>
        public string ProgressText
        {
            get;
            set;
        }
    }
}
