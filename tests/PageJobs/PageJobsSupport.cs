/*
 * Builds the page view models the way the main window does. The constructor loads the collection,
 * adds its links, builds a metrics service and registers singletons and type mappings in a Unity
 * container. It creates the page repository over that container last. One TestDialogs object is
 * registered under four dialog interfaces, so every dialog any page asks for is recorded in one
 * place. Summary builds a summary page and lets the container fill in its dependencies. Install
 * starts the actions and waits for the service's finish event.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Threading;
using Telerik.CommonInstaller.Application;
using Telerik.CommonInstaller.Application.Actions;
using Telerik.CommonInstaller.Application.Actions.ProductActions;
using Telerik.CommonInstaller.Application.DataModel;
using Telerik.CommonInstaller.Application.DataModel.Fields;
using Telerik.CommonInstaller.Application.ErrorReports.ProductInstallation;
using Telerik.CommonInstaller.Application.Estimation;
using Telerik.CommonInstaller.Application.Estimation.DiskCost;
using Telerik.CommonInstaller.Application.Helpers;
using Telerik.CommonInstaller.Application.Metrics;
using Telerik.CommonInstaller.Application.Services;
using Telerik.CommonInstaller.DataAccess;
using Telerik.CommonInstaller.DataAccess.Helpers;
using Telerik.CommonInstaller.InstallerUIBase.Dialogs.Interfaces;
using Telerik.CommonInstaller.InstallerUIBase.Dialogs.ViewModels;
using Telerik.CommonInstaller.InstallerUIBase.Helpers;
using Telerik.CommonInstaller.WebInstaller.Metrics;
using Telerik.CommonInstaller.WebInstaller.ViewModels;
using Unity;

namespace Telerik.CommonInstaller.Tests.PageJobs
{
    /// <summary>
    /// The page view models as the main window makes them: its container registrations, with the
    /// same concrete types, and the page repository over them. The dialog services are the test's
    /// (WebInstaller's open windows); the dispatcher is the test thread's.
    /// </summary>
    internal sealed class Pages
    {
        /// <summary>
        /// The order of steps matters. Collection must be loaded before it is registered, and the
        /// repository is created only after every registration is in place.
        /// </summary>
        public Pages(string collectionCode)
        {
            this.Collection = ProductService.Instance.GetProductCollection(collectionCode);
            // The collection's extra links go into the shared links instance before any page is
            // built from the repository.
            TelerikWebsiteLinks.Instance.AddCustomLinks(this.Collection.AdditionalInfo);
            var trackingService = ProductVersionServiceWrapper.Instance;
            // App's metrics service; its TrackingConstants are internal to the WebInstaller.
            var trackingConstants = (ITrackingConstants)Activator.CreateInstance(typeof(MetricsService).Assembly.GetType("Telerik.CommonInstaller.WebInstaller.Metrics.TrackingConstants"));
            // The metrics service gets its own checker instance, separate from the one registered
            // with the container below.
            IMetricsService metricsService = new MetricsService(new MetricsSettings(collectionCode), trackingConstants, new MetricsServiceActiveChecker());
            ICheckIsMetricsServiceActive metricsServiceActiveChecker = new MetricsServiceActiveChecker();
            IInstallationStateDetector installationStateDetector = new InstallationStateDetector();

            // RegisterInstance hands out the same object for each resolve. Each RegisterType
            // mapping makes Unity build a new object on every resolve, and
            // DiskSpaceEstimationHelper serves two interfaces that way.
            this.Container = new UnityContainer();
            // Dialogs and ShutdownHandler come from property initializers, which run before this
            // constructor body, so they are not null here.
            this.Container.RegisterInstance(this.ShutdownHandler)
                .RegisterInstance<IInstallerDialogService>(this.Dialogs)
                .RegisterInstance<IErrorReportDialogService>(this.Dialogs)
                .RegisterInstance<IEstimationDetailsDialogService>(this.Dialogs)
                .RegisterInstance<Dispatcher>(Dispatcher.CurrentDispatcher)
                .RegisterInstance(this.Collection)
                .RegisterInstance<IFieldRepository>(FieldRepository.Instance)
                .RegisterInstance(metricsService)
                .RegisterInstance(new HandledErrorMetricsReporter(trackingService))
                .RegisterInstance(trackingService)
                .RegisterInstance<ITroubleshootingDialogService>(this.Dialogs)
                .RegisterInstance(installationStateDetector)
                .RegisterType<IActionDiskSpaceEstimationHelper, DiskSpaceEstimationHelper>()
                .RegisterType<IPackageDiskSpaceEstimationHelper, DiskSpaceEstimationHelper>()
                .RegisterType<IPackageEstimationRetriever, PackageEstimationRetriever>()
                .RegisterType<IPackageRetriever, PackageRetriever>()
                .RegisterType<IInstallPackageFiltrator, InstallPackageFiltrator>()
                .RegisterType<IPrerequisitesHelper, PrerequisitesHelper>()
                .RegisterInstance(metricsServiceActiveChecker);
            // Pages resolved through this repository see every registration made above.
            this.Repository = new PageViewModelRepository(this.Container);
        }

        public ProductCollection Collection { get; private set; }

        public TestDialogs Dialogs { get; } = new TestDialogs();

        public ShutdownHandler ShutdownHandler { get; } = new ShutdownHandler();

        public IUnityContainer Container { get; private set; }

        public PageViewModelRepository Repository { get; private set; }

        /// <summary>
        /// The summary page as the page repository builds it after an installation, with the
        /// quick start link of the product it names, when the product has one.
        /// </summary>
        public SummaryPageViewModel Summary(InstallationSummary summary, ProductVersion quickStartProduct)
        {
            // The helper may find no link. The page then gets a null quick start action.
            var link = new QuickStartLinkHelper().GetQuickStartLink(quickStartProduct);
            var quickStartLinkAction = link == null ? null : new ProductQuickStartLinkAction(quickStartProduct, link.LinkTitle, link.LinkPath);
            // BuildUp injects the container's dependencies into a page that was constructed here
            // with arguments only this method has.
            return this.Container.BuildUp(new SummaryPageViewModel(summary, quickStartLinkAction, this.Collection.AdditionalInfo));
        }

        /// <summary>
        /// Runs the actions through the installation service and waits for its summary.
        /// </summary>
        public static InstallationSummary Install(InstallationService service, params InstallActionBase[] actions)
        {
            // ManualResetEventSlim stays set once signalled, so a finish that comes before Wait
            // still releases it.
            var finished = new ManualResetEventSlim();
            // The handler is attached before StartActions, because a quick finish could otherwise
            // fire with nobody listening and the wait would time out.
            service.InstallationFinished += (sender, e) => finished.Set();
            service.StartActions(actions);
            // Wait returns false after 60000 ms, which fails the test with this message instead of
            // hanging it.
            Xunit.Assert.True(finished.Wait(60000), "The installation did not finish.");
            return service.InstallationSummary;
        }
    }

    /// <summary>
    /// Stands where the program opens a window: the dialog services that WebInstaller's MainWindow creates
    /// over itself (WPF), and the dialog a view model closes. It records what was shown and gives
    /// the answer the test set.
    /// </summary>
    internal sealed class TestDialogs : IInstallerDialogService, IErrorReportDialogService, IEstimationDetailsDialogService, ITroubleshootingDialogService, IView
    {
        /// <summary>
        /// Every ShowDialog call returns this value, whatever options the caller offered. The tests
        /// set Yes where a prompt must be accepted.
        /// </summary>
        public DialogOption Answer { get; set; } = DialogOption.OK;

        public List<string> Shown { get; } = new List<string>();

        public IList<IErrorTroubleshootingGuide> TroubleshootingGuides { get; private set; }

        public bool Closed { get; private set; }

        /// <summary>
        /// Both shorter overloads pass through to the four-argument one, with no options and the
        /// default type, so every message is recorded the same way.
        /// </summary>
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
            // Installation dialogs can be requested from the service's threads while the test
            // reads Shown, so the add takes the list's lock.
            lock (this.Shown)
            {
                // Entries have the form "title: message", which the tests match, for example
                // "Installer Message: There is not enough space on the disk".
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

        /// <summary>
        /// The guides are kept for the test to inspect rather than added to Shown.
        /// </summary>
        public void ShowTroubleshootingDialog(IList<IErrorTroubleshootingGuide> items)
        {
            this.TroubleshootingGuides = items;
        }

        /// <summary>
        /// Closing only sets a flag that tests can read.
        /// </summary>
        public void Close()
        {
            this.Closed = true;
        }
    }
}
