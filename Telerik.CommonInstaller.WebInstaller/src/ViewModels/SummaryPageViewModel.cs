/*
 * Builds the web installer's final summary page from an InstallationSummary. The constructor first
 * derives the overall success flag, the action names allowed for the overall finish state, whether
 * the quick start link can run, the newest Visual Studio with Telerik project templates, and the
 * error info of failed installs. InitActionsViewModels then creates a button view model for each
 * follow-up action and sets its visibility from those values. InitMainAction promotes one of them
 * to the main action. The troubleshooting dialog and metrics services arrive through Unity
 * injection methods after construction, and the shown actions log their type through the tracking
 * service when they run.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Unity;
using Telerik.CommonInstaller.Application;
using Telerik.CommonInstaller.Application.Actions;
using Telerik.CommonInstaller.Application.Actions.ProductActions;
using Telerik.CommonInstaller.Application.DataModel;
using Telerik.CommonInstaller.Application.ErrorReports.ProductInstallation;
using Telerik.CommonInstaller.Application.Helpers;
using Telerik.CommonInstaller.Application.Services;
using Telerik.CommonInstaller.DataAccess;
using Telerik.CommonInstaller.DataModels;
using Telerik.CommonInstaller.InstallerUIBase.Dialogs.Interfaces;
using Telerik.CommonInstaller.WebInstaller.Controls.ViewModels;
using Telerik.CommonInstaller.WebInstaller.Metrics;

namespace Telerik.CommonInstaller.WebInstaller.ViewModels
{
    using InstallerUIBase.ViewModels;

    public class SummaryPageViewModel : SummaryPageViewModelBase
    {
        /// <summary>
        /// Action type strings that TrackFinalAction reports when a button is used.
        /// </summary>
        private const string LaunchVisualStudioActionType = "LaunchVisualStudio";
        private const string QuickStartLinkActionType = "QuickStartLink";
        private const string DemosActionType = "Demos";
        private const string DocumentationActionType = "Documentation";
        private const string SupportActionType = "Support";
        private const string OfflineInstallersActionType = "OfflineInstallers";
        private const string TroubleshootingActionType = "Troubleshooting";

        /// <summary>
        /// Main action titles chosen by InitMainAction; each \r\n starts a second line of text.
        /// </summary>
        private const string DownloadOfflineInstalelrActionTitle = "DOWNLOAD OFFLINE\r\nINSTALLER";
        private const string GetStartedTitle = "GET STARTED";
        private const string LaunchVisualStudioActionTitle = "GET STARTED\r\nWITH A PROJECT";

        /// <summary>
        /// Button names that CheckIsActionAvailable matches against the semicolon-separated lists
        /// read from collectionAdditionalInfo.
        /// </summary>
        private const string LaunchVsActionName = "LaunchVsAction";
        private const string LaunchQuickStartLinkActionName = "LaunchQuickStartLinkAction";
        private const string DemosActionName = "DemosAction";
        private const string SupportActionName = "SupportAction";
        private const string DocumentationActionName = "DocumentationAction";
        private const string DownloadOfflineInstallerActionName = "DownloadOfflineInstallerAction";
        private const string TroubleshootingActionName = "TroubleshootingAction";
        private readonly ProductQuickStartLinkAction quickStartLinkAction;
        private readonly VisualStudioWrapper latestStudioWithTelerikProjectTemplates;
        private readonly IList<IErrorTroubleshootingGuide> troubleshootingGuides;
        private readonly bool canLaunchQuickStartLink;
        private readonly bool allInstallationsAreSuccessful;
        private readonly IList<string> availableActionNames;
        /// <summary>
        /// Set when the quick start link runs, and reported by OnDone through the metrics service.
        /// </summary>
        private bool quickStartLinkLaunched;
        /// <summary>
        /// Assigned by the Unity injection methods below, so these fields stay null until the
        /// container calls them.
        /// </summary>
        private ITroubleshootingDialogService troubleshootingDialogService;
        private IMetricsService metricsService;
        private IList<SummaryPageActionViewModel> allActions;

        public SummaryPageViewModel(InstallationSummary summary, ProductQuickStartLinkAction quickStartLinkAction, IDictionary<string, string> collectionAdditionalInfo)
            : base(summary)
        {
            this.PageName = "InstallationSummaryPage";
            this.PageNumber = 5;

            this.ProductsInstallationSummaryViewModel = new ProductsInstallationSummaryViewModel(summary.ActionSummaries);
            this.allInstallationsAreSuccessful = this.OverallFinishedState == FinishState.Success;
            this.availableActionNames = this.GetAvailableActionNames(collectionAdditionalInfo);
            this.quickStartLinkAction = quickStartLinkAction;
            // quickStartLinkAction must be assigned before this check, because the check reads the
            // field, not the parameter.
            this.canLaunchQuickStartLink = this.CheckCanLaunchQuickStartLink(summary);
            this.latestStudioWithTelerikProjectTemplates = this.GetLatestStudioWithTelerikProjectTemplates(summary.ActionSummaries);
            this.troubleshootingGuides = this.GetTroubleshootingGuides(summary);

            // Every visibility flag depends on the fields set above, and InitMainAction reads
            // those flags, so this order must be kept.
            this.InitActionsViewModels(summary);
            this.InitMainAction();
        }

        public ProductsInstallationSummaryViewModel ProductsInstallationSummaryViewModel { get; private set; }

        public SummaryPageActionViewModel MainAction { get; private set; }

        public SummaryPageActionViewModel LaunchVisualStudioAction { get; private set; }

        public SummaryPageActionViewModel LaunchQuickStartLinkAction { get; private set; }

        public SummaryPageActionViewModel DemosAction { get; private set; }

        public SummaryPageActionViewModel SupportAction { get; private set; }

        public SummaryPageActionViewModel DocumentationAction { get; private set; }

        public SummaryPageActionViewModel DownloadOfflineInstallerAction { get; private set; }

        public SummaryPageActionViewModel OpenTroubleshootingDialogAction { get; private set; }

        public string MainActionTitle { get; private set; }

        /// <summary>
        /// Unity calls this after construction; OpenTroubleshootingDialog uses the service stored
        /// here.
        /// </summary>
        [InjectionMethod]
        public void InitializeTroubleshootingDialogService(ITroubleshootingDialogService troubleshootingDialogService)
        {
            this.troubleshootingDialogService = troubleshootingDialogService;
        }

        [InjectionMethod]
        public void InitializeMetricsService(IMetricsService metricsService)
        {
            this.metricsService = metricsService;
        }

        /// <summary>
        /// Reports whether the quick start link was launched at any point while this page was
        /// shown.
        /// </summary>
        protected override void OnDone()
        {
            base.OnDone();
            this.metricsService.TrackQuickStartLinkOptionValue(this.quickStartLinkLaunched);
        }

        /// <summary>
        /// Virtual so a subclass can supply another detector. Only successful summaries are passed
        /// on, and a product that is not a ProductVersion becomes null in the list through the as
        /// cast.
        /// </summary>
        protected virtual VisualStudioDetector CreateVisualStudioDetector(IEnumerable<ActionSummary> summaries)
        {
            var productVersions = summaries
                .Where(x => x.FinishState == FinishState.Success)
                .Select(x => x.Product as ProductVersion).ToList();

            var visualStudioDetector = new VisualStudioDetector(productVersions);
            return visualStudioDetector;
        }

        /// <summary>
        /// True only when a quick start action exists and some summary for the same product code
        /// finished with Success. If that product's only summary failed, the result is false even
        /// when every other product succeeded.
        /// </summary>
        private bool CheckCanLaunchQuickStartLink(InstallationSummary summary)
        {
            var canLaunchQuickStartLink = false;
            if (this.quickStartLinkAction != null)
            {
                var productCode = this.quickStartLinkAction.Product.Code;
                canLaunchQuickStartLink = summary.ActionSummaries.Any(s => s.Product.Code == productCode && s.FinishState == FinishState.Success);
            }

            return canLaunchQuickStartLink;
        }

        private VisualStudioWrapper GetLatestStudioWithTelerikProjectTemplates(IEnumerable<ActionSummary> summaries)
        {
            var visualStudioDetector = this.CreateVisualStudioDetector(summaries);
            var visualStudioWrapper = visualStudioDetector.GetLatestStudioWithTelerikProjectTemplates();
            return visualStudioWrapper;
        }

        /// <summary>
        /// Collects the ErrorInfo of each failed summary; an empty result makes
        /// OpenTroubleshootingDialog do nothing.
        /// </summary>
        private IList<IErrorTroubleshootingGuide> GetTroubleshootingGuides(InstallationSummary summary)
        {
            return summary.ActionSummaries
                               .Where(a => a.FinishState == FinishState.Failed)
                               .Select(a => a.ErrorInfo).ToArray();
        }

        /// <summary>
        /// A value such as "DemosAction;;SupportAction" yields two names, because empty entries are
        /// dropped. A missing key yields an empty list, which CheckIsActionAvailable treats as
        /// allowing every action.
        /// </summary>
        private IList<string> GetAvailableActionNames(IDictionary<string, string> collectionAdditionalInfo)
        {
            var actionNames = new List<string>();
            var availableActionsKey = this.GetAvailableActionsKey();
            if (collectionAdditionalInfo.ContainsKey(availableActionsKey))
            {
                actionNames = collectionAdditionalInfo[availableActionsKey]
                    .Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            }

            return actionNames;
        }

        private string GetAvailableActionsKey()
        {
            var availableActionsKey = string.Empty;
            switch (this.OverallFinishedState)
            {
                case FinishState.Success:
                    availableActionsKey = "SuccessfulInstallationActions";
                    break;
                case FinishState.Cancelled:
                    availableActionsKey = "CancelledInstallationActions";
                    break;
                case FinishState.Failed:
                    availableActionsKey = "FailedInstallationActions";
                    break;
            }

            return availableActionsKey;
        }

        private void InitActionsViewModels(InstallationSummary summary)
        {
            this.allActions = new List<SummaryPageActionViewModel>();

            this.LaunchVisualStudioAction = new SummaryPageActionViewModel(LaunchVsActionName, "Launch VS", this.LaunchVisualStudio);
            // Launch VS needs every install to succeed, its name to be allowed, and a Visual
            // Studio with Telerik project templates to have been found.
            this.LaunchVisualStudioAction.IsVisible = this.allInstallationsAreSuccessful && this.CheckIsActionAvailable(LaunchVsActionName) && this.latestStudioWithTelerikProjectTemplates != null;
            this.allActions.Add(this.LaunchVisualStudioAction);

            // Without a quick start action the title falls back to RUN; the button is then hidden,
            // because canLaunchQuickStartLink is false.
            var quickStartActionTitle = this.quickStartLinkAction != null ? this.quickStartLinkAction.LinkText : "RUN";
            this.LaunchQuickStartLinkAction = new SummaryPageActionViewModel(LaunchQuickStartLinkActionName, quickStartActionTitle, this.LaunchQuickStartLink);
            this.LaunchQuickStartLinkAction.IsVisible = this.allInstallationsAreSuccessful && this.CheckIsActionAvailable(LaunchQuickStartLinkActionName) && this.canLaunchQuickStartLink;
            this.allActions.Add(this.LaunchQuickStartLinkAction);

            this.DemosAction = new SummaryPageActionViewModel(DemosActionName, DemosActionType, this.GoToDemos);
            this.DemosAction.IsVisible = this.allInstallationsAreSuccessful && this.CheckIsActionAvailable(DemosActionName);
            this.allActions.Add(this.DemosAction);

            this.DocumentationAction = new SummaryPageActionViewModel(DocumentationActionName, DocumentationActionType, this.GoToDocumentation);
            this.DocumentationAction.IsVisible = this.allInstallationsAreSuccessful && this.CheckIsActionAvailable(DocumentationActionName);
            this.allActions.Add(this.DocumentationAction);

            this.SupportAction = new SummaryPageActionViewModel(SupportActionName, SupportActionType, this.GoToSupport);
            // Support is the only browser-link button not tied to overall success, so it can show
            // after a failure or cancellation.
            this.SupportAction.IsVisible = this.CheckIsActionAvailable(SupportActionName);
            this.allActions.Add(this.SupportAction);

            this.DownloadOfflineInstallerAction = new SummaryPageActionViewModel(DownloadOfflineInstallerActionName, "Download", this.DownloadOfflineInstaller);
            // The offline installer link ignores the allowed action names and shows whenever the
            // overall state is not Success.
            this.DownloadOfflineInstallerAction.IsVisible = !this.allInstallationsAreSuccessful;
            this.allActions.Add(this.DownloadOfflineInstallerAction);

            this.OpenTroubleshootingDialogAction = new SummaryPageActionViewModel(TroubleshootingActionName, TroubleshootingActionType, this.OpenTroubleshootingDialog);
            // Troubleshooting depends on individual failures rather than the overall state, so it
            // shows when any single product failed and the name is allowed.
            var anyFailedInstallations = summary.ActionSummaries.Any(x => x.FinishState == FinishState.Failed);
            this.OpenTroubleshootingDialogAction.IsVisible = anyFailedInstallations && this.CheckIsActionAvailable(TroubleshootingActionName);
            this.allActions.Add(this.OpenTroubleshootingDialogAction);
        }

        /// <summary>
        /// The null check repeats part of the visibility condition: with no detected Visual Studio
        /// the call neither launches nor logs anything.
        /// </summary>
        private void LaunchVisualStudio()
        {
            if (this.latestStudioWithTelerikProjectTemplates != null)
            {
                this.latestStudioWithTelerikProjectTemplates.LaunchOnTelerikProjectTemplates();
                this.TrackFinalAction(LaunchVisualStudioActionType);
            }
        }

        /// <summary>
        /// The flag is set before tracking, so OnDone reports true after any launch.
        /// </summary>
        private void LaunchQuickStartLink()
        {
            if (this.canLaunchQuickStartLink)
            {
                this.quickStartLinkAction.Execute();
                this.quickStartLinkLaunched = true;
                this.TrackFinalAction(QuickStartLinkActionType);
            }
        }

        private void GoToDemos()
        {
            // The action is logged whatever TryOpenUrl returns; the same holds for the other link
            // actions below.
            BrowserService.Instance.TryOpenUrl(TelerikWebsiteLinks.Instance.DemosUrl);
            this.TrackFinalAction(DemosActionType);
        }

        private void GoToDocumentation()
        {
            BrowserService.Instance.TryOpenUrl(TelerikWebsiteLinks.Instance.DocumentationUrl);
            this.TrackFinalAction(DocumentationActionType);
        }

        private void GoToSupport()
        {
            BrowserService.Instance.TryOpenUrl(TelerikWebsiteLinks.Instance.AvailableSupportListUrl);
            this.TrackFinalAction(SupportActionType);
        }

        private void DownloadOfflineInstaller()
        {
            BrowserService.Instance.TryOpenUrl(TelerikWebsiteLinks.Instance.OfflineInstallersUri);
            this.TrackFinalAction(OfflineInstallersActionType);
        }

        private void OpenTroubleshootingDialog()
        {
            // With no failed installs there is no dialog and no tracking entry.
            if (this.troubleshootingGuides.Count != 0)
            {
                this.troubleshootingDialogService.ShowTroubleshootingDialog(this.troubleshootingGuides);
                this.TrackFinalAction(TroubleshootingActionType);
            }
        }

        /// <summary>
        /// An empty allowed list means no restriction. For example, an empty list gives true for
        /// DemosAction, while a list holding only SupportAction gives false for it.
        /// </summary>
        private bool CheckIsActionAvailable(string actionName)
        {
            var isActionAvailable = true;
            if (this.availableActionNames.Count != 0)
            {
                isActionAvailable = this.availableActionNames.Contains(actionName);
            }

            return isActionAvailable;
        }

        /// <summary>
        /// Priority is quick start link, then Launch VS, then on full success the first visible
        /// action in allActions order, and otherwise the offline installer link. The first two
        /// branches leave the promoted action visible.
        /// </summary>
        private void InitMainAction()
        {
            if (this.LaunchQuickStartLinkAction.IsVisible)
            {
                this.MainActionTitle = string.Format("{0}\r\nWITH {1}", GetStartedTitle, this.quickStartLinkAction.Product.Name);
                this.MainAction = this.LaunchQuickStartLinkAction;
            }
            else if (this.LaunchVisualStudioAction.IsVisible)
            {
                this.MainActionTitle = LaunchVisualStudioActionTitle;
                this.MainAction = this.LaunchVisualStudioAction;
            }
            else if (this.allInstallationsAreSuccessful)
            {
                var firstVisibleAction = this.allActions.FirstOrDefault(x => x.IsVisible);
                if (firstVisibleAction != null)
                {
                    // The promoted action is hidden from the secondary row. With only Demos and
                    // Support visible, Demos becomes the main action and only Support stays. If
                    // nothing is visible, MainAction and its title stay null.
                    firstVisibleAction.IsVisible = false;
                    this.MainActionTitle = GetStartedTitle;
                    this.MainAction = firstVisibleAction;
                }
            }
            else
            {
                // Reached when the overall state is not Success, which is also when the offline
                // installer button was made visible.
                this.MainActionTitle = DownloadOfflineInstalelrActionTitle;
                this.MainAction = this.DownloadOfflineInstallerAction;
            }
        }

        private void TrackFinalAction(string actionName)
        {
            // Logs through the shared ProductVersionServiceWrapper instance rather than an
            // injected service.
            ProductVersionServiceWrapper.Instance.LogFinalAction(actionName);
        }
    }
}
