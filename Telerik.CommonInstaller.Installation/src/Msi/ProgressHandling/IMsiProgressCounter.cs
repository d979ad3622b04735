/*
 * Contract for a counter that turns Windows Installer action-start, action-data and progress
 * message text into completed and total ticks plus a status text, and announces them through
 * ProgressChanged.
 */
namespace Telerik.CommonInstaller.Installation.Msi.ProgressHandling
{
    using System;
    using Telerik.CommonInstaller.Installation.Helpers;

    internal interface IMsiProgressCounter
    {
        event EventHandler<ProgressChangedEventArgs> ProgressChanged;

        int CompletedProgressTicks { get; set; }

        string ProgressText { get; set; }

        int TotalProgressTicks { get; set; }

        void OnActionDataReceived(string message);

        void OnActionStartReceived(string message);

        void OnProgressReceived(string message);
    }
}
