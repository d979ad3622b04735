/*
 * Drives the web installer's page flow and records metrics about it. OnNavigated maps each
 * navigation action raised by a page view model to the next page and view model type. The
 * before-change and after-change hooks share one stopwatch and one visit counter. Before a change
 * they stop page metrics and log the timed visit for the outgoing page. After a change they start
 * metrics, count the visit and restart timing for the incoming page. On shutdown the current
 * page's timing is logged, plus a user cancellation unless the summary page is showing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Telerik.CommonInstaller.Application;
using Telerik.CommonInstaller.Application.Actions;
using Telerik.CommonInstaller.Application.Services;
using Telerik.CommonInstaller.DataAccess;
using Telerik.CommonInstaller.DataAccess.Helpers;
using Telerik.CommonInstaller.InstallerUIBase;
using Telerik.CommonInstaller.InstallerUIBase.Helpers;
using Telerik.CommonInstaller.InstallerUIBase.Navigation;
using Telerik.CommonInstaller.InstallerUIBase.ViewModels;
using Telerik.CommonInstaller.InstallerUIBase.WebInstallerBase.Navigation;
using Telerik.CommonInstaller.WebInstaller.Helpers;
using Telerik.CommonInstaller.WebInstaller.Metrics;
using Telerik.CommonInstaller.WebInstaller.Pages;
using Telerik.CommonInstaller.WebInstaller.ViewModels;
using Telerik.CommonInstaller.Application.Helpers;
using AuthenticationService = Telerik.CommonInstaller.Application.Services.AuthenticationService;

namespace Telerik.CommonInstaller.WebInstaller.Navigation
{
    internal class NavigationController : NavigationControllerBase
    {
        private readonly IMetricsService metricsService;
        /// <summary>
        /// Receives step timings and user cancellations, separately from the metrics service.
        /// </summary>
        private readonly ProductVersionServiceWrapper trackingService;
        private readonly AuthenticationService authenticationService;
        /// <summary>
        /// Counts visits per page name, so a page shown again after going back reports its running
        /// total.
        /// </summary>
        private readonly IDictionary<string, int> pageVisits;
        /// <summary>
        /// Times the current page: reset and started after each change, stopped before the next
        /// change or at shutdown.
        /// </summary>
        private readonly Stopwatch pageTimingStopwatch;

        /// <summary>
        /// Reports exceptions thrown by the metrics service so they don't interrupt navigation.
        /// </summary>
        private readonly HandledErrorMetricsReporter metricsReporter;

        /// <summary>
        /// Uses a new default page factory and the shared authentication service instance.
        /// </summary>
        public NavigationController(PageViewModelRepositoryBase pageViewModelFactory, IMetricsService metricsService, ProductVersionServiceWrapper trackingService, HandledErrorMetricsReporter metricsReporter, ShutdownHandler shutdownHandler) : this(pageViewModelFactory, new NavigationPageFactory(), metricsService, trackingService, metricsReporter, shutdownHandler, AuthenticationService.Instance)
        {}
        public NavigationController(PageViewModelRepositoryBase pageViewModelFactory, INavigationPageFactory pageFactory, IMetricsService metricsService, ProductVersionServiceWrapper trackingService, HandledErrorMetricsReporter metricsReporter, ShutdownHandler shutdownHandler, AuthenticationService authenticationService)
            : base(pageViewModelFactory, pageFactory)
        {
            this.metricsService = metricsService;
            this.trackingService = trackingService;
            this.authenticationService = authenticationService;
            this.pageVisits = new Dictionary<string, int>();
            this.pageTimingStopwatch = new Stopwatch();
            this.metricsReporter = metricsReporter;

            // Lets shutdown log timing and cancellation for whichever page is current when the
            // installer closes.
            shutdownHandler.ShutdownExecuted += OnShutdownExecuted;
        }

        public void NavigateToInitialPage()
        {
            GetViewModelAndNavigateToInitialPage<ProductsSelectionPage, WebInstallerProductSelectionViewModel>();
        }

        protected override void OnNavigated(object sender, NavigationEventArgsBase e)
        {
            // Forwards to the overload that takes the web installer's own navigation event args.
            OnNavigated(sender, e as NavigationEventArgs);
        }

        protected override void OnBeforePageChanged(NavigationPageViewModel nextPageViewModel)
        {
            base.OnBeforePageChanged(nextPageViewModel);

            // Order matters: these steps read CurrentPageViewModel while it still refers to the
            // page being left, and the stopwatch is stopped before TrackStepTiming reads its
            // elapsed time.
            TrackPageEnd();
            this.pageTimingStopwatch.Stop();
            this.TrackStepTiming();

            // Leaving an installation progress page is the point where its install summary is used
            // to open the finish URL.
            if (CurrentPageViewModel is InstallationProgressPageViewModelBase)
            {
                this.OpenInstallationUrls(CurrentPageViewModel as InstallationProgressPageViewModelBase);
            }
        }

        protected override void OnAfterPageChanged(PageChangedEventArgs eventArgs)
        {
            base.OnAfterPageChanged(eventArgs);

            // Visits are counted before timing restarts, and Reset then Start gives each visit its
            // own measurement. For example, a page shown twice logs visit counts 1 and then 2,
            // each with a separate time.
            TrackPageStart();
            UpdatePageVisits();
            this.pageTimingStopwatch.Reset();
            this.pageTimingStopwatch.Start();
        }

        protected virtual void OnNavigated(object sender, NavigationEventArgs e)
        {
            // The sender is the page view model that raised the event; this cast throws if it is
            // another type.
            NavigationPageViewModel pageViewModel = (NavigationPageViewModel) sender;

            switch (e.Action)
            {
                case NavigationAction.Back:
                    // Back only navigates from the options page, returning to product selection;
                    // from any other page it does nothing here.
                    if (sender is ProductsOptionsPageViewModel)
                    {
                        GetViewModelAndNavigateToSubsequentPageAsync<ProductsSelectionPage, WebInstallerProductSelectionViewModel>(pageViewModel);
                    }
                    break;
                // Option and Next both lead to the options page.
                case NavigationAction.Option:
                case NavigationAction.Next:
                    GetViewModelAndNavigateToSubsequentPageAsync<ProductsOptionPage, ProductsOptionsPageViewModel>(pageViewModel);
                    break;
                case NavigationAction.Authenticate:
                    GetViewModelAndNavigateToSubsequentPageAsync<AuthenticationPage, WebInstallerAuthenticationPageViewModel>(pageViewModel);
                    break;
                case NavigationAction.Install:
                // Skipping authentication leads to installation, the same as Install.
                case NavigationAction.SkipAuthentication:
                    GetViewModelAndNavigateToSubsequentPageAsync<InstallationProgressPage, InstallationProgressPageViewModel>(pageViewModel);
                    break;
                case NavigationAction.Finish:
                    GetViewModelAndNavigateToSubsequentPageAsync<SummaryPage, SummaryPageViewModel>(pageViewModel);
                    break;
            }

            // Runs for every action once the page request has been issued, checking the page that
            // raised the event.
            this.TrackAuthenticationSkipIfNecessary(pageViewModel, e.Action);
        }

        protected virtual void TrackPageStart()
        {
            string flowStep = this.GetFlowStep();

            // Metrics failures are reported without awaiting and then swallowed, so the page
            // change continues.
            try
            {
                this.metricsService.TrackPageStart(flowStep);

                this.metricsService.TrackFlow(flowStep);
            }
            catch (Exception exception)
            {
                this.metricsReporter.ReportAsync(exception, "MetricsServiceInteractionError");
            }
        }

        protected virtual void TrackPageEnd()
        {
            // Before the first page is shown there is no current page, so there is nothing to
            // stop.
            if (CurrentPageViewModel == null)
            {
                return;
            }

            string flowStep = this.GetFlowStep();

            try
            {
                this.metricsService.TrackPageStop(flowStep);
            }
            catch (Exception exception)
            {
                this.metricsReporter.ReportAsync(exception, "MetricsServiceInteractionError");
            }
        }

        protected virtual void TrackAuthenticationSkipIfNecessary(NavigationPageViewModel previousPageViewModel, NavigationAction navigationAction)
        {
            // Only a skip raised from the options page is tracked; the same action from any other
            // page is ignored.
            if ((previousPageViewModel is ProductsOptionsPageViewModel) && (navigationAction == NavigationAction.SkipAuthentication))
            {
                metricsService.TrackAuthenticationSkipped();
            }
        }

        protected virtual void OpenInstallationUrls(InstallationProgressPageViewModelBase installationPageViewModel)
        {
            // May be null, and is passed to the URL builder as it is.
            int? housekeepingId = this.authenticationService.CurrentUserId;

            // Any exception while building or opening the URL is swallowed, so leaving the page is
            // never blocked.
            try
            {
                InstallationSummary installationSummary = installationPageViewModel.InstallationSummary;

                // Keeps only actions that both succeeded and were installs, so a successful
                // uninstall or a failed install is left out. It copies code, version and license
                // for each product.
                InstallFinishedUrlBuilder.ProductVersion[] installedProducts = installationSummary.ActionSummaries
                                                                                                  .Where(s => s.FinishState == FinishState.Success)
                                                                                                  .Where(s => s.Type == ActionSummary.ActionType.Install)
                                                                                                  .Select(s => new InstallFinishedUrlBuilder.ProductVersion()
                                                                                                      {
                                                                                                          ProductCode = s.Product.Code,
                                                                                                          Version = s.Product.Version,
                                                                                                          License = s.Product.LicenseType

                                                                                                      })
                                                                                                  .ToArray();
                // No URL is opened when nothing was installed successfully.
                if (installedProducts.Any())
                {
                    string installFinishedUrl = InstallFinishedUrlBuilder.BuildUrl(TelerikWebsiteLinks.Instance.BaseInstallUrl, installedProducts, housekeepingId);
                    BrowserService.Instance.TryOpenUrl(installFinishedUrl);
                }
            }
            catch (Exception)
            { }
        }

        private string GetFlowStep()
        {
            // On the summary page the step name is the outcome instead of the page name; for
            // example, a failed overall state yields Failure. Any other state falls back to the
            // page name.
            if (CurrentPageViewModel is SummaryPageViewModel)
            {
                SummaryPageViewModel summaryPageViewModel = (SummaryPageViewModel) CurrentPageViewModel;
                switch (summaryPageViewModel.OverallFinishedState)
                {
                    case FinishState.Failed:
                        return "Failure";
                    case FinishState.Cancelled:
                        return "Cancel";
                    case FinishState.Success:
                        return "Success";
                    default:
                        return CurrentPageViewModel.PageName;

                }
            }

            return CurrentPageViewModel.PageName;
        }

        private void OnShutdownExecuted(object sender, EventArgs e)
        {
            // Stops timing so the last page's time is measured up to shutdown, as a page change
            // would.
            this.pageTimingStopwatch.Stop();
            this.TrackStepTiming();

            // Closing before the summary page is logged as a cancellation, with the page name and
            // page number.
            if (!(CurrentPageViewModel is SummaryPageViewModel))
            {
                this.trackingService.LogUserCancelation(CurrentPageViewModel.PageName, CurrentPageViewModel.PageNumber);
            }
        }

        private void UpdatePageVisits()
        {
            // A first visit creates the entry at zero, so the increment below yields 1.
            if (!this.pageVisits.ContainsKey(CurrentPageViewModel.PageName))
            {
                this.pageVisits[CurrentPageViewModel.PageName] = 0;
            }

            this.pageVisits[CurrentPageViewModel.PageName]++;
        }

        private void TrackStepTiming()
        {
            if (CurrentPageViewModel != null)
            {
                // Relies on UpdatePageVisits having recorded this page after it was shown; a
                // missing key would throw.
                int currentPageVisits = this.pageVisits[CurrentPageViewModel.PageName];
                // Seconds are rounded to two decimals; for example, 12.3456 s is logged as 12.35.
                double currentPageTime = Math.Round(this.pageTimingStopwatch.Elapsed.TotalSeconds, 2);
                this.trackingService.LogStepTimingAsync(CurrentPageViewModel.PageName, CurrentPageViewModel.PageNumber,
                                                        currentPageVisits, currentPageTime);
            }
        }
    }
}
