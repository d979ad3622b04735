/*
 * Builds the main installer window and wires the installer together. It creates the dialog
 * services, shutdown handler, product collection and tracking objects and registers them in the
 * shared dependency container, then builds the navigation controller and window view model on top
 * of them. Registration must finish before the page view model repository and the controller are
 * created, because they are handed the container and the controller resolves the metrics service
 * from it. After the first page is shown, the collection highlight colour from the settings is put
 * into the application resources. When the window closes, pending error reports are sent.
 */
using System;
using System.Configuration;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using Unity;
using Telerik.CommonInstaller.Application;
using Telerik.CommonInstaller.Application.DataModel.Fields;
using Telerik.CommonInstaller.Application.Estimation;
using Telerik.CommonInstaller.Application.Estimation.DiskCost;
using Telerik.CommonInstaller.Application.Helpers;
using Telerik.CommonInstaller.Application.Metrics;
using Telerik.CommonInstaller.Application.Services;
using Telerik.CommonInstaller.DataAccess;
using Telerik.CommonInstaller.DataAccess.Helpers;
using Telerik.CommonInstaller.InstallerUIBase.Dialogs.Interfaces;
using Telerik.CommonInstaller.InstallerUIBase.Helpers;
using Telerik.CommonInstaller.WebInstaller.Helpers;
using Telerik.CommonInstaller.WebInstaller.Metrics;
using Telerik.CommonInstaller.WebInstaller.Navigation;
using Telerik.CommonInstaller.WebInstaller.ViewModels;

namespace Telerik.CommonInstaller.WebInstaller
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow
    {
        public MainWindow(IMetricsService metricsService)
        {
            this.InitializeComponent();

            ShutdownHandler shutdownHandler = new ShutdownHandler();
            // Closing hands its cancelable arguments to the shutdown handler, and Closed then lets
            // the same handler carry out the shutdown.
            this.Closing += (s, args) => shutdownHandler.RequestShutdown(args);
            this.Closed += (s, args) => shutdownHandler.ExecuteShutdown(s, args);

            GenericDialogService dialogService = new GenericDialogService(this);
            IInstallerDialogService installerDialogService = new InstallerDialogService(this);
            IErrorReportDialogService errorReportPreviewService = new ErrorReportPreviewService(this);
            IEstimationDetailsDialogService estimationDetailsService = new EstimationDetailsDialogService(this);
            ITroubleshootingDialogService troubleshootingDialogService = new TroubleshootingDialogService(this);
            ICheckIsMetricsServiceActive metricsServiceActiveChecker = new MetricsServiceActiveChecker();

            IInstallationStateDetector installationStateDetetor = new InstallationStateDetector();
            // Reads the same collection-code setting that App tracks. A null result would throw at
            // the AdditionalInfo access below.
            var productCollection = ProductService.Instance.GetProductCollection(ConfigurationManager.AppSettings[Constants.CollectionCodeSettingKey]);
            DataAccess.ProductVersionServiceWrapper trackingService = DataAccess.ProductVersionServiceWrapper.Instance;
            HandledErrorMetricsReporter handledErrorMetricsReporter = new HandledErrorMetricsReporter(trackingService);

            Application.TelerikWebsiteLinks.Instance.AddCustomLinks(productCollection.AdditionalInfo);

            // RegisterInstance shares the given object with every resolver. RegisterType builds a
            // new object per resolve under Unity's default lifetime, so the two
            // DiskSpaceEstimationHelper mappings yield separate instances. The metrics service
            // registered here is the instance passed in by App.
            DependenciesContainer.Instance.RegisterInstance(shutdownHandler)
                                 .RegisterInstance<IInstallerDialogService>(installerDialogService)
                                 .RegisterInstance<IErrorReportDialogService>(errorReportPreviewService)
                                 .RegisterInstance<IEstimationDetailsDialogService>(estimationDetailsService)
                                 .RegisterInstance<Dispatcher>(System.Windows.Application.Current.Dispatcher)
                                 .RegisterInstance(productCollection)
                                 .RegisterInstance<IFieldRepository>(FieldRepository.Instance)
                                 .RegisterInstance(metricsService)
                                 .RegisterInstance(handledErrorMetricsReporter)
                                 .RegisterInstance(trackingService)
                                 .RegisterInstance<ITroubleshootingDialogService>(troubleshootingDialogService)
                                 .RegisterInstance<IInstallationStateDetector>(installationStateDetetor)
                                 .RegisterType<IActionDiskSpaceEstimationHelper, DiskSpaceEstimationHelper>()
                                 .RegisterType<IPackageDiskSpaceEstimationHelper, DiskSpaceEstimationHelper>()
                                 .RegisterType<IPackageEstimationRetriever, PackageEstimationRetriever>()
                                 .RegisterType<IPackageRetriever, PackageRetriever>()
                                 .RegisterType<IInstallPackageFiltrator, InstallPackageFiltrator>()
                                 .RegisterType<IPrerequisitesHelper, PrerequisitesHelper>()
                                 .RegisterInstance(metricsServiceActiveChecker);

            PageViewModelRepository pageViewModelRepository = new PageViewModelRepository(DependenciesContainer.Instance);
            // Resolving IMetricsService here returns the instance registered above, the same one
            // App tracks with.
            NavigationController navigationController = new NavigationController(pageViewModelRepository, DependenciesContainer.Instance.Resolve<IMetricsService>(), trackingService, handledErrorMetricsReporter, shutdownHandler);
            navigationController.MinimizeRequested += this.OnMinimizeRequested;

            this.DataContext = new WebInstallerMainWindowViewModel(navigationController, dialogService);

            navigationController.NavigateToInitialPage();

            // Prepare the collection highlight color - parse it from the configuration and set it to the Resources
            string collectionColorHexString = ConfigurationManager.AppSettings[Constants.CollectionColorSettingKey];
            // A setting such as #FF3366 parses to an opaque colour. A string the converter cannot
            // parse throws here, inside the constructor.
            Color collectionHighlightElementColor = (Color)ColorConverter.ConvertFromString(collectionColorHexString);
            // Stored under the CollectionColorBrush key in application-wide resources, so elements
            // that look up that key get this brush.
            System.Windows.Application.Current.Resources["CollectionColorBrush"] = new SolidColorBrush(collectionHighlightElementColor);
        }

        protected override void OnClosed(EventArgs e)
        {
            // Send error reports if any are available
            var viewModel = (MainWindowViewModel)this.DataContext;
            // The cast requires the DataContext set in the constructor to be a
            // MainWindowViewModel. Reports are sent before base.OnClosed, which raises Closed and
            // so runs the shutdown handler's ExecuteShutdown.
            viewModel.SendErrorReportsIfReportsAreAvailable();

            base.OnClosed(e);
        }

        private void OnMinimizeRequested(object sender, EventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }
    }
}
