using System.Collections.Generic;
using System.Reflection;
using Telerik.CommonInstaller.Application.ErrorReports.ProductInstallation;
using Telerik.CommonInstaller.Application.Helpers;
using Telerik.CommonInstaller.InstallerUIBase.Dialogs.Interfaces;
using Telerik.CommonInstaller.InstallerUIBase.Dialogs.ViewModels;

namespace Telerik.CommonInstaller.Tests.PageJobs
{
    internal static class ProgramVersion
    {
        /// <summary>
        /// The reports carry the version of the entry assembly, the WebInstaller exe; under the
        /// test host no assembly is the entry one, so its version is set where the program caches it.
        /// </summary>
        public static void Use()
        {
            typeof(ApplicationVersionHelper).GetField("applicationVersion", BindingFlags.NonPublic | BindingFlags.Static)
                .SetValue(null, typeof(WebInstaller.ViewModels.PageViewModelRepository).Assembly.GetName().Version);
        }
    }

    /// <summary>
    /// Stands where the program opens a window: the dialog services that 015's MainWindow creates
    /// over itself (WPF), and the dialog a view model closes. It records what was shown and gives
    /// the answer the test set.
    /// </summary>
    internal sealed class TestDialogs : IInstallerDialogService, IErrorReportDialogService, IEstimationDetailsDialogService, ITroubleshootingDialogService, IView
    {
        public DialogOption Answer { get; set; } = DialogOption.OK;

        public List<string> Shown { get; } = new List<string>();

        public IList<IErrorTroubleshootingGuide> TroubleshootingGuides { get; private set; }

        public bool Closed { get; private set; }

        public void ShowDialog(string title, string message)
        {
            this.ShowDialog(title, message, null);
        }

        public DialogOption ShowDialog(string title, string message, IList<DialogOption> options)
        {
            return this.ShowDialog(title, message, options, RequestedDialogType.Default);
        }

        public DialogOption ShowDialog(string title, string message, IList<DialogOption> options, RequestedDialogType requestedDialogType)
        {
            lock (this.Shown)
            {
                this.Shown.Add(title + ": " + message);
            }

            return this.Answer;
        }

        public void ShowErrorReportPreview(IList<IProductInstallationErrorInfo> errorReports)
        {
            this.Shown.Add("Error report preview");
        }

        public void ShowEstimationDetailsDialog(EstimationDetailsWindowViewModel viewModel)
        {
            this.Shown.Add("Estimation details");
        }

        public void ShowTroubleshootingDialog(IList<IErrorTroubleshootingGuide> items)
        {
            this.TroubleshootingGuides = items;
        }

        public void Close()
        {
            this.Closed = true;
        }
    }
}
