/*
 * Shows message dialogs built by DialogFactory, modal and centred over the owner window, and
 * returns the option the user chose. Callers that pass no options and ask for the
 * RetryCancelMinimize type get the fixed cancel-installation question.
 */
using System.Collections.Generic;
using System.Windows;
using Telerik.CommonInstaller.Application.Helpers;
using Telerik.CommonInstaller.InstallerUIBase.Dialogs.Interfaces;

namespace Telerik.CommonInstaller.WebInstaller.Helpers
{
    /// <summary>
    /// Shows the installer's message dialogs over the main window.
    /// </summary>
    public class InstallerDialogService : IInstallerDialogService
    {
        private const string CancelInstallationTitle = "Cancel Installation";
        private const string CancelInstallationMessage = "Do you want to cancel the installation? Retry goes on with it, Minimize keeps it running in the background.";

        private readonly Window owner;

        public InstallerDialogService(Window owner)
        {
            this.owner = owner;
        }

        public void ShowDialog(string title, string message)
        {
            // Offers only OK, and the answer is discarded.
            this.ShowDialog(title, message, new[] { DialogOption.OK });
        }

        public DialogOption ShowDialog(string title, string message, IList<DialogOption> options)
        {
            var dialog = DialogFactory.Instance.CreateInstallerDialog(title, message, options);
            dialog.Owner = this.owner;
            // Replaces the factory's screen centering with centering over the owner.
            dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            return dialog.ShowDialog();
        }

        /// <summary>
        /// Asked with no options, a RetryCancelMinimize dialog is the question of the cancel button
        /// on the installation page.
        /// </summary>
        public DialogOption ShowDialog(string title, string message, IList<DialogOption> options, RequestedDialogType requestedDialogType)
        {
            // Both conditions must hold. A RetryCancelMinimize request that brings its own options
            // shows the caller's title, message and options.
            if (options == null && requestedDialogType == RequestedDialogType.RetryCancelMinimize)
            {
                // The caller's title and message are ignored here.
                return this.ShowDialog(CancelInstallationTitle, CancelInstallationMessage, new[] { DialogOption.Retry, DialogOption.Cancel, DialogOption.Minimize });
            }

            return this.ShowDialog(title, message, options);
        }
    }
}
