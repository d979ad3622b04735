/*
 * Shows the disk space details view model in a modal dialog over the owner window.
 */
using System.Windows;
using Telerik.CommonInstaller.InstallerUIBase.Dialogs.Interfaces;
using Telerik.CommonInstaller.InstallerUIBase.Dialogs.ViewModels;

namespace Telerik.CommonInstaller.WebInstaller.Helpers
{
    /// <summary>
    /// Shows the size of each package of the selection over the main window.
    /// </summary>
    public class EstimationDetailsDialogService : IEstimationDetailsDialogService
    {
        private const string EstimationDetailsTitle = "Disk Space Details";

        private readonly Window owner;

        public EstimationDetailsDialogService(Window owner)
        {
            this.owner = owner;
        }

        public void ShowEstimationDetailsDialog(EstimationDetailsWindowViewModel viewModel)
        {
            var dialog = DialogFactory.Instance.CreateDialog(EstimationDetailsTitle);
            dialog.Owner = this.owner;
            // The view model becomes the content and is rendered by its data template, not by a
            // view set here.
            dialog.Content = viewModel;
            // Blocks until the dialog is closed.
            dialog.ShowDialog();
        }
    }
}
