/*
 * Shows the final page after installation, built from an installation summary. The overall finish
 * state picks the title and text, and decides whether the option to send error reports is shown.
 * Only a failed result collects the actions' error reports and shows the send checkbox, ticked by
 * default. The Unity container calls Initialize to supply the reporting services and a shutdown
 * handler. Done first shows the busy state, then later sends the reports if allowed and shuts the
 * application down. On shutdown, the downloads folder is cleaned when the user asked for that.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Microsoft.Practices.Unity;
using Telerik.CommonInstaller.Application.Actions;
using Telerik.CommonInstaller.Application.DataModel.WebInstaller;
using Telerik.CommonInstaller.Application.ErrorReports;
using Telerik.CommonInstaller.Application.Helpers;
using Telerik.CommonInstaller.Application.Services;
using Telerik.CommonInstaller.InstallerUIBase.Dialogs.Interfaces;
using Telerik.CommonInstaller.InstallerUIBase.Helpers;
using Telerik.CommonInstaller.InstallerUIBase.Navigation;
using Telerik.CommonInstaller.InstallerUIBase.ViewModels;
using Telerik.CommonInstaller.WebInstaller.Navigation;

namespace Telerik.CommonInstaller.WebInstaller.ViewModels
{
    public class SummaryPageViewModel : NavigationPageViewModel
    {
        private const string SuccessfulInstallationTitle = "Done and done!";
        private const string SuccessfulInstallationText = "Go to Start > Programs > Telerik to build great apps and have fun!";
        private const string FailedInstallationTitle = "Oops, it seems we’ve hit an installation problem.";
        private const string FailedInstallationText = "We’d love to know about that problem. Just leave the feedback box checked.";
        private const string CanceledInstallationTitle = "Installation canceled.";
        private readonly DelegateCommand doneCommand;
        private readonly DelegateCommand previewErrorReportCommand;
        private readonly List<IErrorReport> errorReports;
        private IErrorReportingService errorReportingService;
        private IErrorReportDialogService errorReportPreviewService;
        private bool busy;
        private ShutdownHandler shutdownHandler;

        public SummaryPageViewModel()
        {
        }	    

		/// <summary>
		/// Unity calls methods marked InjectionMethod after building the object, so these services
		/// are not available inside the constructor.
		/// </summary>
		[InjectionMethod]
        public void Initialize(IErrorReportingService errorReportingService, IErrorReportDialogService errorReportPreviewService, ShutdownHandler shutdownHandler)
        {
            this.shutdownHandler = shutdownHandler;
            // Subscribes to shutdown so the downloads folder can be cleaned based on
            // ShouldCleanDownloadsFolder at that moment.
            shutdownHandler.ShutdownStarted += this.ShutdownHandler_ShutdownStarted;

            this.errorReportingService = errorReportingService;
            this.errorReportPreviewService = errorReportPreviewService;
        }

        public SummaryPageViewModel(Telerik.CommonInstaller.Application.Actions.InstallationSummary summary)
        {
            this.ProductSummaries = this.CreateProductSummaryViewModels(summary);           

            this.doneCommand = new DelegateCommand(this.OnDoneAsync);
            this.previewErrorReportCommand = new DelegateCommand(DisplayErrorReports);
            // The overall state is derived by the summary from its action summaries, and it
            // decides all of the text below.
            this.OverallFinishedState = summary.GetOverallFinishState();

            switch (this.OverallFinishedState)
            {
                case FinishState.Successful:
                    this.SummaryTitle = SuccessfulInstallationTitle;
                    this.SummaryText = SuccessfulInstallationText;
                    this.SendErrorCheckBoxVisibility = Visibility.Collapsed;
                    break;
                case FinishState.Failed:
                    this.SummaryTitle = FailedInstallationTitle;
                    this.SummaryText = FailedInstallationText;
                    // A failed install has reports sent by default unless the user clears the
                    // checkbox.
                    this.ShouldSendErrorReport = true;                    
                    this.SendErrorCheckBoxVisibility = Visibility.Visible;
                    // Error reports are gathered only in the Failed case.
                    this.errorReports = this.GetErrorReports(summary);
                    this.previewErrorReportCommand.CanExecute = true;
                    break;
                case FinishState.Canceled:
                    // Canceled sets a title only, so SummaryText stays null.
                    this.SummaryTitle = CanceledInstallationTitle;
                    this.SendErrorCheckBoxVisibility = Visibility.Collapsed;
                    break;
            }
        }

        public List<ProductSummaryViewModel> ProductSummaries { get; set; }
        public virtual FinishState OverallFinishedState { get; private set; }
        public Visibility SendErrorCheckBoxVisibility { get; protected set; }
        public bool ShouldSendErrorReport { get; set; }
        public bool ShouldCleanDownloadsFolder { get; set; }
        public string SummaryTitle { get; set; }
        public string SummaryText { get; set; }
        public bool Busy
        {
            get
            {
                return busy;
            }

            set
            {
                if (busy == value)
                {
                    return;
                }

                busy = value;
                RaisePropertyChanged("Busy");
            }
        }

        public ICommand DoneCommand
        {
            get
            {
                return this.doneCommand;
            }
        }

        public ICommand PreviewErrorReportCommand
        {
            get
            {
                return this.previewErrorReportCommand;
            }
        }
        public override void SetNavigationPending(bool navigationPending)
        {
            base.SetNavigationPending(navigationPending);
            // This enables the preview command whenever navigation is not pending, whatever the
            // finish state.
            this.doneCommand.CanExecute = !navigationPending;
            this.previewErrorReportCommand.CanExecute = !navigationPending;
        }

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

        private void ShutdownHandler_ShutdownStarted(object sender, CancelEventArgs e)
        {
            // The flag is read when shutdown starts, so the checkbox value at that moment decides
            // whether downloads are removed.
            if (this.ShouldCleanDownloadsFolder)
            {
                var downloadsFolderCleaner = new DirectoryCleaner();
                downloadsFolderCleaner.CleanDownloads();
            }
        }

        private List<ProductSummaryViewModel> CreateProductSummaryViewModels(InstallationSummary summary)
        {
            var productSummaryViewModels = new List<ProductSummaryViewModel>();
            foreach (var actionSummary in summary.ActionSummaries)
            {
                // Builds one row per action summary, with the product group shown in upper case.
                var productSummaryViewModel = new ProductSummaryViewModel(actionSummary.Product.Name, actionSummary.Product.Group.ToUpper(), actionSummary.FinishState);
                productSummaryViewModels.Add(productSummaryViewModel);
            }

            return productSummaryViewModels;
        }

        private void NavigateAway()
        {
            System.Windows.Application.Current.Shutdown();
        }

        protected virtual void OnDoneAsync(object param)
        {
            // The busy flag is raised and the command disabled before any work starts, so a second
            // click cannot start a second run.
            this.Busy = true;
            ((DelegateCommand)this.DoneCommand).CanExecute = !this.Busy;
            // Queueing OnDone lets this handler return first, so bindings see Busy before the
            // report sending runs on the same thread.
            System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(new Action(OnDone));
        }

        protected virtual void OnDone()
        {  
            // Both conditions must hold. Because the checkbox is collapsed for Successful and
            // Canceled, only a failed install with the box ticked sends reports.
            if(this.ShouldSendErrorReport && this.SendErrorCheckBoxVisibility == Visibility.Visible)
            {
                this.SendReport();
            }

            // Shutdown runs whether or not any report was sent.
            this.NavigateAway();
        }

        private void SendReport()
        {
            foreach (var bundle in this.errorReports)
            {
                // Each report is sent separately, and an exception from one does not stop the rest
                // or the shutdown.
                try
                {
                    this.errorReportingService.SendAuthenticatedErrorReport(bundle);
                }
                catch (Exception)
                {
                }
            }
        }

        private List<IErrorReport> GetErrorReports(InstallationSummary summary)
        {
            // Keeps only the actions that produced a report, so a failed install can still give an
            // empty list.
            var errorBundles = summary.ActionSummaries.Where(a => a.ErrorReport != null).Select(a => a.ErrorReport).ToList();
            return errorBundles;
        }

        private void DisplayErrorReports(object o)
        {
            // Opens the preview with the reports collected in the constructor.
            this.errorReportPreviewService.ShowErrorReportPreview(this.errorReports);
        }
    }
}
