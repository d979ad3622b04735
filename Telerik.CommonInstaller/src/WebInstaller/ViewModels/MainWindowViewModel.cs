namespace Telerik.CommonInstaller.WebInstaller.ViewModels
{
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;

    using Microsoft.Win32;

    using Telerik.CommonInstaller.Application.Helpers;
    using Telerik.CommonInstaller.Application.Services;
    using Telerik.CommonInstaller.DataAccess;
    using Telerik.CommonInstaller.DataAccess.Helpers;
    using Telerik.CommonInstaller.DataModels;
    using Telerik.CommonInstaller.InstallerUIBase.Helpers;
    using Telerik.CommonInstaller.InstallerUIBase.Navigation;
    using Telerik.CommonInstaller.InstallerUIBase.ViewModels;
    using Telerik.CommonInstaller.InstallerUIBase.WebInstallerBase.ViewModels;

    using Telerik.CommonInstaller.ErrorLogAnalysis;
    using Telerik.CommonInstaller.Application.ErrorReports.ProductInstallation;

    /// <summary>
    /// Represents the ViewModelBase for the MainWindow.
    /// </summary>
    public class MainWindowViewModel : ViewModelBase
    {
        /// <summary>
        /// Holds the navigation controller.
        /// </summary>
        private readonly NavigationControllerBase navigationController;

        /// <summary>
        /// The current application step. 
        /// </summary>
        private string currentApplicationStep;

        /// <summary>
        ///  The current page.
        /// </summary>
        private UserControl currentPage;

        /// <summary>
        /// Initializes a new instance of the MainWindowViewModel class.
        /// </summary>
        /// <param name="navigationController">
        /// The navigation controller.
        /// </param>
        public MainWindowViewModel(NavigationControllerBase navigationController)
        {
            this.navigationController = navigationController;
            // The controller may already be on a page before this view model subscribes. Without
            // this, the window would stay blank until the next PageChanged.
            if (navigationController.CurrentPage != null)
            {
                this.CurrentPage = navigationController.CurrentPage.UIPage;
            }

            // The handler keeps this instance alive for as long as the controller lives. It is
            // never unsubscribed here.
            navigationController.PageChanged += this.PageChanged;
        }

        /// <summary>
        ///  Gets the current application step.
        /// </summary>
        public string CurrentApplicationStep
        {
            get
            {
                return this.currentApplicationStep;
            }
            private set
            {
                if (this.currentApplicationStep == value)
                {
                    return;
                }

                this.currentApplicationStep = value;
                this.RaisePropertyChanged("CurrentApplicationStep");
            }
        }

        /// <summary>
        /// Gets the current page.
        /// </summary>
        public UserControl CurrentPage
        {
            get
            {
                return this.currentPage;
            }
            private set
            {
                if (this.currentPage == value)
                {
                    return;
                }

                this.currentPage = value;
                this.RaisePropertyChanged("CurrentPage");
            }
        }

        public void SendErrorReportsIfReportsAreAvailable()
        {
            // Reports are sent only from the summary page, only after a failure (the only state
            // that gathers them), and only when that page asks for them. Otherwise the call does
            // nothing.
            var summaryPage = this.navigationController.CurrentPageViewModel as SummaryPageViewModelBase;
            if (summaryPage != null && summaryPage.OverallFinishedState == FinishState.Failed && summaryPage.ShouldSendErrorReport)
            {
                this.SendErrorReports(summaryPage.ErrorReports);
            }
        }

        /// <summary>
        /// Subscribed to the PageChanged event of the NavigationController and updates the value of 
        /// the CurrentPage accordingly.
        /// </summary>
        /// <param name="sender">The event source.</param>
        /// <param name="e">The arguments for the event.</param>
        protected virtual void PageChanged(object sender, PageChangedEventArgs e)
        {
            this.CurrentPage = e.CurrentPage.UIPage;
        }

        private void SendErrorReports(IList<IProductInstallationErrorInfo> errorReports)
        {
            // Reporting is best effort. Any failure is swallowed, and the remaining reports in the
            // loop are skipped.
            try
            {
                var logAnalyzer = new InstallationLogAnalyzer(ConfigurationInfoService.Instance.ErrorClassifier.ErrorCategories);
                foreach (var errorInfo in errorReports)
                {
                    var formattedErrorReport = errorInfo.GetFormattedReport();
                    // The error category comes from the configured error classifier and is sent
                    // together with the formatted report.
                    var errorCategoryName = logAnalyzer.GetErrorCategoryName(formattedErrorReport);
                    var errorReportPayload = PayloadFactory.GetInstallationLogPayload(formattedErrorReport, errorCategoryName);
                    ProductVersionServiceWrapper.Instance.ReportError("InstallationFailure", errorReportPayload);
                }   
            }
            catch
            {
                // Failures while sending error reports are ignored.
            }
        }
    }
}
