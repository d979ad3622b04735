/*
 * Shows the error reports as one read-only text over the owner window, which the constructor
 * receives. It uses the factory's plain dialog, so the fixed size of the text box sets the
 * window's size.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Telerik.CommonInstaller.Application.ErrorReports.ProductInstallation;
using Telerik.CommonInstaller.InstallerUIBase.Dialogs.Interfaces;

namespace Telerik.CommonInstaller.WebInstaller.Helpers
{
    /// <summary>
    /// Shows, over the main window, the error reports that closing the installer sends.
    /// </summary>
    public class ErrorReportPreviewService : IErrorReportDialogService
    {
        private const string ErrorReportPreviewTitle = "Error Report";

        private readonly Window owner;

        public ErrorReportPreviewService(Window owner)
        {
            this.owner = owner;
        }

        public void ShowErrorReportPreview(IList<IProductInstallationErrorInfo> errorReports)
        {
            var dialog = DialogFactory.Instance.CreateDialog(ErrorReportPreviewTitle);
            // The owner keeps the preview above the main window.
            dialog.Owner = this.owner;
            dialog.Content = new TextBox
            {
                Width = 600,
                Height = 400,
                IsReadOnly = true,
                TextWrapping = TextWrapping.Wrap,
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                Text = string.Join(Environment.NewLine, errorReports.Select(r => r.GetFormattedReport()))
            };
            // Blocks until the preview is closed.
            dialog.ShowDialog();
        }
    }
}
