/*
 * Backs the installer's final summary page. The constructor turns an InstallationSummary into one
 * row per product and then uses the overall finish state to choose the title, the text and whether
 * error reporting is offered. Unity then calls Initialize, which supplies the error report dialog
 * service and subscribes to shutdown, so the preview command and download cleanup depend on it
 * having run. The Done command marks the page busy and queues an application shutdown on the
 * dispatcher, and when shutdown starts the downloads folder is cleaned only if
 * ShouldCleanDownloadsFolder is set at that moment. While navigation is pending, both commands are
 * disabled.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Unity;
using Telerik.CommonInstaller.Application.Actions;
using Telerik.CommonInstaller.Application.ErrorReports.ProductInstallation;
using Telerik.CommonInstaller.Application.Helpers;
using Telerik.CommonInstaller.DataAccess;
using System.Windows;
using Telerik.CommonInstaller.InstallerUIBase.Dialogs.Interfaces;
using Telerik.CommonInstaller.InstallerUIBase.Helpers;
using Telerik.CommonInstaller.InstallerUIBase.Navigation;
using Telerik.CommonInstaller.InstallerUIBase.WebInstallerBase.Navigation;

namespace Telerik.CommonInstaller.InstallerUIBase.ViewModels
{
    public abstract class SummaryPageViewModelBase : NavigationPageViewModel
    {
        private const string SuccessfulInstallationTitle = "Your installation is complete.";
        private const string SuccessfulInstallationText = "Run Test Studio and check the samples to get started.";
        private const string FailedInstallationTitle = "Oops, it seems we’ve hit an installation problem.";
        private const string FailedInstallationText = "We’d love to know about that problem. Just leave the feedback box checked.";
        private const string CanceledInstallationTitle = "Installation canceled.";

        private readonly DelegateCommand doneCommand;
        private readonly DelegateCommand previewErrorReportCommand;
        private IErrorReportDialogService errorReportPreviewService;
        private ProductVersionServiceWrapper trackingService;
        private bool busy;
        private ShutdownHandler shutdownHandler;

        /// <summary>
        /// Sets nothing: both commands stay null and every property keeps its default value.
        /// </summary>
        public SummaryPageViewModelBase()
        {

        }

        public SummaryPageViewModelBase(InstallationSummary summary)
        {
            ProductSummaries = CreateProductSummaryViewModels(summary);
            this.doneCommand = new DelegateCommand(this.OnDoneAsync);
            // Only the Failed case below sets CanExecute to true; the other cases leave the
            // command as DelegateCommand starts it.
            this.previewErrorReportCommand = new DelegateCommand(DisplayErrorReports);

            this.OverallFinishedState = summary.GetOverallFinishState();
            // The switch reads the value through the virtual getter, so a derived class that
            // overrides OverallFinishedState decides which branch runs. Any state other than these
            // three sets neither the title nor the text.
            switch (this.OverallFinishedState)
            {
                case FinishState.Failed:
                    this.SummaryTitle = FailedInstallationTitle;
                    this.SummaryText = FailedInstallationText;
                    // The feedback box starts checked, and the reports collected here are the ones
                    // the preview command later shows.
                    this.ShouldSendErrorReport = true;
                    this.IsSendErrorCheckBoxVisible = true;
                    this.ErrorReports = GetErrorReports(summary);
                    this.previewErrorReportCommand.CanExecute = true;
                    break;
                // SummaryText and ErrorReports stay null in this case.
                case FinishState.Cancelled:
                    this.SummaryTitle = CanceledInstallationTitle;
                    this.IsSendErrorCheckBoxVisible = false;
                    break;
                case FinishState.Success:
                    this.SummaryTitle = SuccessfulInstallationTitle;
                    this.SummaryText = SuccessfulInstallationText;
                    this.IsSendErrorCheckBoxVisible = false;
                    break;
            }
        }

        public List<ProductSummaryViewModel> ProductSummaries { get; set; }

        public virtual FinishState OverallFinishedState { get; private set; }

        public bool IsSendErrorCheckBoxVisible { get; protected set; }

        public bool ShouldSendErrorReport { get; set; }

        public List<IProductInstallationErrorInfo> ErrorReports { get; private set; }

        public bool ShouldCleanDownloadsFolder { get; set; }

        public string SummaryTitle { get; set; }

        public string SummaryText { get; set; }

        /// <summary>
        /// Raises PropertyChanged only when the value actually changes, so assigning the same value
        /// again notifies no one.
        /// </summary>
        public bool Busy
        {
            get
            {
                return this.busy;
            }

            set
            {
                if (this.busy == value)
                {
                    return;
                }

                this.busy = value;
                this.RaisePropertyChanged("Busy");
            }
        }

        public System.Windows.Input.ICommand DoneCommand => this.doneCommand;

        public System.Windows.Input.ICommand PreviewErrorReportCommand => this.previewErrorReportCommand;

        /// <summary>
        /// Unity calls this after construction because of InjectionMethod. Each call adds one more
        /// ShutdownStarted subscription, and the preview service stays null until this runs.
        /// </summary>
        [InjectionMethod]
        public void Initialize(IErrorReportDialogService errorReportPreviewService, ProductVersionServiceWrapper trackingService, ShutdownHandler shutdownHandler)
        {
            this.shutdownHandler = shutdownHandler;
            this.shutdownHandler.ShutdownStarted += this.ShutdownHandler_ShutdownStarted;
            this.errorReportPreviewService = errorReportPreviewService;
            this.trackingService = trackingService;
        }

        /// <summary>
        /// Clearing the pending flag enables the preview command in every finish state, not only
        /// Failed.
        /// </summary>
        public override void SetNavigationPending(bool navigationPending)
        {
            base.SetNavigationPending(navigationPending);
            this.doneCommand.CanExecute = !navigationPending;
            this.previewErrorReportCommand.CanExecute = !navigationPending;
        }

        /// <summary>
        /// Returns true at the first action whose state is Failed; an empty list of action
        /// summaries gives false.
        /// </summary>
        protected bool CheckForFailedInstallations(InstallationSummary summary)
        {
            foreach (var actionSummary in summary.ActionSummaries)
            {
                if (actionSummary.FinishState == FinishState.Failed)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// BeginInvoke queues OnDone on the calling thread's dispatcher, so the shutdown runs only
        /// after this handler has returned.
        /// </summary>
        protected virtual void OnDoneAsync(object param)
        {
            Busy = true;
            ((DelegateCommand)DoneCommand).CanExecute = !Busy;
            System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(new System.Action(this.OnDone));
        }

        /// <summary>
        /// Overrides that do not call the base method never shut the application down.
        /// </summary>
        protected virtual void OnDone()
        {
            this.NavigateAway();
        }

        /// <summary>
        /// Reads ShouldCleanDownloadsFolder at shutdown time, so the checkbox value at that moment
        /// decides whether the downloads are cleaned.
        /// </summary>
        private void ShutdownHandler_ShutdownStarted(object sender, CancelEventArgs e)
        {
            if (ShouldCleanDownloadsFolder)
            {
                var dirManager = new DirectoryCleaner();
                dirManager.CleanDownloads();
            }
        }

        private List<ProductSummaryViewModel> CreateProductSummaryViewModels(InstallationSummary summary)
        {
            var list = new List<ProductSummaryViewModel>();

            foreach (var actionSummary in summary.ActionSummaries)
            {
                // Each action's Product and its Group must be non-null, because Group.ToUpper is
                // called on them; rows keep the order of the action summaries.
                var productSummaryViewModel = new ProductSummaryViewModel(actionSummary.Product.Name, actionSummary.Product.Group.ToUpper(), actionSummary.FinishState);
                list.Add(productSummaryViewModel);
            }

            return list;
        }

        /// <summary>
        /// Does not move to another page; it ends the whole WPF application through
        /// Application.Current.Shutdown.
        /// </summary>
        private void NavigateAway()
        {
            var app = System.Windows.Application.Current;
            app.Shutdown();
        }

        private List<IProductInstallationErrorInfo> GetErrorReports(InstallationSummary summary)
        {
            // Keeps every non-null ErrorInfo, whatever the action's finish state. For example,
            // three actions where only one carries ErrorInfo give a list of one.
            var errorReports = summary.ActionSummaries.Where(a => a.ErrorInfo != null).Select(a => a.ErrorInfo).ToList();
            return errorReports;
        }

        /// <summary>
        /// ErrorReports is filled only in the Failed case, and the service is only available after
        /// Initialize has run.
        /// </summary>
        private void DisplayErrorReports(object o)
        {
            errorReportPreviewService.ShowErrorReportPreview(this.ErrorReports);
        }
    }
}
