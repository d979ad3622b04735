namespace Telerik.CommonInstaller.Installation.DialogHandler
{
    using Helpers;
    using Microsoft.Deployment.WindowsInstaller;

    /// <summary>
    /// Used as a base class for classes that handle all Windows dialogs that may appear during an installation operation.
    /// </summary>
    public abstract class DialogHandlerBase
    {
        /// <summary>
        /// Checks if an installer dialog should be shown and displays it and gets the value of the button that was clicked.
        /// </summary>
        /// <param name="message">The message which specifies the kind of problem.</param>
        /// <param name="dialogType">The type of dialog to display.</param>
        /// <param name="buttons">The button set to show.</param>
        /// <returns>One of the InstallerMessageButtons constants.</returns>
        /// <remarks>This method is relayed by the <see cref="ShowDialog"/> method.</remarks>
        public abstract InstallerMessageResult OnDialogRequest(string message, DialogType dialogType, InstallerMessageButtons buttons);

        /// <summary>
        /// Proxy method for sending dialog messages from MSI log handler to OnDialogRequest method in the IDialogHandler.  
        /// </summary>
        /// <param name="message">The message which specifies the kind of problem.</param>
        /// <param name="installMessage">A flag that specifies the kind of message.</param>
        /// <param name="buttons">The button set to show.</param>
        /// <returns>One of the InstallerMessageButtons constants.</returns>
        internal virtual MessageResult ShowDialog(string message, InstallMessage installMessage, MessageButtons buttons)
        {
            // Runs inside the Windows Installer message callback, so the operation waits until the
            // handler returns. A message type, button set or result without a mapping throws
            // InvalidCastException. The concurrency check calls OnDialogRequest directly and does
            // not pass through here.
            return this.OnDialogRequest(message, installMessage.ToDialogType(), buttons.ToInstallerMessageButtons()).ToMessageResult();
        }
    }
}
