/*
 * Opens a modal dialog from the shared DialogFactory titled "Troubleshooting". The dialog is owned
 * by the window passed to the constructor, and its content is a view model built from the given
 * guides.
 */
using System.Collections.Generic;
using System.Windows;
using Telerik.CommonInstaller.Application.ErrorReports.ProductInstallation;
using Telerik.CommonInstaller.InstallerUIBase.Dialogs.Interfaces;
using Telerik.CommonInstaller.InstallerUIBase.Dialogs.ViewModels;

namespace Telerik.CommonInstaller.WebInstaller.Helpers
{
    /// <summary>
    /// Shows the troubleshooting guide of each failed product over the main window.
    /// </summary>
    public class TroubleshootingDialogService : ITroubleshootingDialogService
    {
        private const string TroubleshootingTitle = "Troubleshooting";

        private readonly Window owner;

        public TroubleshootingDialogService(Window owner)
        {
            this.owner = owner;
        }

        public void ShowTroubleshootingDialog(IList<IErrorTroubleshootingGuide> items)
        {
            var dialog = DialogFactory.Instance.CreateDialog(TroubleshootingTitle);
            // An owned window stays above its owner and closes with it.
            dialog.Owner = this.owner;
            dialog.Content = new TroubleshootingWindowViewModel(items);
            // Whatever the dialog reports when it closes is not used here.
            dialog.ShowDialog();
        }
    }
}
