namespace Telerik.CommonInstaller.WebInstaller.ViewModels
{
  using System;
  using System.Collections.Generic;
  using System.Configuration;
  using System.Linq;

  using Unity;

  using Telerik.CommonInstaller.Application.Actions;
  using Telerik.CommonInstaller.Application.Actions.ProductActions;
  using Telerik.CommonInstaller.Application.DataModel;
  using Telerik.CommonInstaller.Application.Helpers;
  using Telerik.CommonInstaller.Application.Services;
  using Telerik.CommonInstaller.DataAccess;
  using Telerik.CommonInstaller.DataAccess.Events;
  using Telerik.CommonInstaller.DataAccess.Helpers;
  using Telerik.CommonInstaller.DataModels;
  using Telerik.CommonInstaller.InstallerUIBase.Banners;
  using Telerik.CommonInstaller.InstallerUIBase.Navigation;
  using Telerik.CommonInstaller.InstallerUIBase.ViewModels;
  using Telerik.CommonInstaller.InstallerUIBase.WebInstallerBase.Navigation;
  using Telerik.CommonInstaller.WebInstaller.Metrics;

  /// <summary>
  /// Helps to build the view models for the different pages in the installer.
  /// </summary>
  public class PageViewModelRepository : PageViewModelRepositoryBase
  {
    private const string QuickStartProductCodeSettingKey = "QuickStartProductCode";
    private const string ProductOptionsPageCustomizationTextSettingKey = "ProductOptionsPageCustomizationText";
    private const string InstallButtonText = "INSTALL";
    private const string NextButtonText = "NEXT";

    private readonly IMetricsService metricsService;
    private readonly ProductVersionServiceWrapper trackingService;
    private readonly HandledErrorMetricsReporter metricsReporter;

    /// <summary>
    /// Determines whether the authentication page should be skipped or not.
    /// </summary>
    private readonly bool shouldSkipAuthentication;

    /// <summary>
    /// Holds the pending product actions for all selected products.
    /// </summary>
    private IList<InstallActionBase> productActions;
    /// <summary>
    /// Represents the products selection page.
    /// </summary>
    private WebInstallerProductSelectionViewModel productsSelectionPageViewModel;

    /// <summary>
    /// Represents the authentication page.
    /// </summary>
    /// <remarks>
    /// This view model could be resused.
    /// </remarks>
    private WebInstallerAuthenticationPageViewModel authenticationPageViewModel;
    /// <summary>
    /// Represents the last installation page. Used to construct the summary page view model after installation.
    /// </summary>
    private InstallationProgressPageViewModel lastInstallationProgressPageViewModel;

    /// <summary>
    /// Represents the options page.
    /// </summary>
    private ProductsOptionsPageViewModel optionsPageViewModel;

    /// <summary>
    /// Initializes a new instance of the <see cref="PageViewModelRepository" /> class.
    /// </summary>
    /// <param name="container">
    /// The container.
    /// </param>
    public PageViewModelRepository(IUnityContainer container)
    {
      this.Container = container;

      this.metricsService = this.Container.Resolve<IMetricsService>();
      this.trackingService = this.Container.Resolve<ProductVersionServiceWrapper>();
      this.metricsReporter = this.Container.Resolve<HandledErrorMetricsReporter>();

      // The skip decision is made once, when the repository is built, so later changes to the
      // remembered credentials do not affect the page flow. It also decides the options page's
      // next step and button text.
      this.shouldSkipAuthentication = this.CheckShouldSkipAuthenticationPage();
    }

    /// <summary>
    /// Gets the products selection page view model.
    /// </summary>
    public WebInstallerProductSelectionViewModel ProductsSelectionPageViewModel
    {
      get
      {
        // The selection view model is resolved lazily and kept for the lifetime of the repository.
        // Other steps read the user's choices from this same instance.
        if (this.productsSelectionPageViewModel == null)
        {
          this.productsSelectionPageViewModel = this.Container.Resolve<WebInstallerProductSelectionViewModel>();
        }

        return this.productsSelectionPageViewModel;
      }
    }

    /// <summary>
    /// Gets the container managing the repository.
    /// </summary>
    protected IUnityContainer Container { get; private set; }

    /// <summary>
    /// Gets the view model of the specified type.
    /// </summary>
    /// <typeparam name="T">
    /// The type of the view model.
    /// </typeparam>
    /// <returns>
    /// The view model.
    /// </returns>
    public override T GetViewModel<T>()
    {
      if (typeof(T) == typeof(WebInstallerAuthenticationPageViewModel))
      {
        // The authentication view model is created once and kept, so its state persists when the
        // user returns to that page.
        if (this.authenticationPageViewModel == null)
        {
          this.authenticationPageViewModel = this.Container.Resolve<WebInstallerAuthenticationPageViewModel>();
        }

        return this.authenticationPageViewModel as T;
      }

      if (typeof(T) == typeof(WebInstallerProductSelectionViewModel))
      {
        return this.ProductsSelectionPageViewModel as T;
      }

      // The summary is only built after an installation page has been created. Before that, this
      // request falls through to the exception at the end.
      if (typeof(T) == typeof(SummaryPageViewModel) && this.lastInstallationProgressPageViewModel != null)
      {
        var quickStartLinkAction = this.GetQuickStartLinkAction();
        var productCollection = this.Container.Resolve<ProductCollection>();
         
        SummaryPageViewModel viewModel;

        // An empty action summary means the installation never started. The summary is then
        // rebuilt from the current selection, with every product marked Canceled.
        if (this.lastInstallationProgressPageViewModel.InstallationSummary.ActionSummaries.Count > 0)
        {
          viewModel = new SummaryPageViewModel(
              this.lastInstallationProgressPageViewModel.InstallationSummary,
              quickStartLinkAction,
              productCollection.AdditionalInfo);
        }
        else
        {
          var summary = this.GetProductsCanceledBeforeStartingInstallationSummary();
          viewModel = new SummaryPageViewModel(summary, quickStartLinkAction, productCollection.AdditionalInfo);
        }

        // A new summary view model is created on each request. BuildUp injects its dependencies,
        // because it is constructed directly rather than resolved.
        return this.Container.BuildUp(viewModel) as T;
      }

      // Order matters here. The product actions must be loaded first, because the options page is
      // built from them, and this throws when nothing is pending. Tracking is enabled or disabled
      // before the automatic login is tracked, so the user's choice applies to that event.
      if (this.CheckIsProductsOptionsPageViewModel(typeof(T)))
      {
        this.InitializeProductActions();
         
        this.metricsService.SetTrackingEnabled(this.ProductsSelectionPageViewModel.TrackingEnabled);

        if (this.shouldSkipAuthentication)
        {
          // This runs on every request for the options page, so going back and forward logs the
          // automatic login again.
          this.TrackAutomaticLogin();
        }

        var viewModel = this.GetOptionsPageViewModel();
        return viewModel as T;
      }

      if (this.CheckIsInstallationProgressPageViewModel(typeof(T)))
      {
        // The installation page assumes the options page was requested earlier in the same flow.
        // That request populates productActions and the selection view model.
        var productsSelections = this.productsSelectionPageViewModel.GetProductsSelections();
        AccessVerificationService.Instance.VerifySelectedProductsAccess(productsSelections);

        this.TrackSelection();

        var installationService = new InstallationService();

        // This is a lazy projection over productActions, so it is evaluated when the banner info
        // is built.
        var actionProducts = this.productActions.Select(pa => pa.Product);

        var bannerInfo = this.GetBannerIterationInfo(actionProducts);

        this.lastInstallationProgressPageViewModel = 
          this.CreateInstallationPageViewModel(
              this.productActions,
              installationService,
              bannerInfo,
              new NavigationEventArgs(NavigationAction.Finish),
              true);

        // The banners start rotating before the page is handed out, so they are already running
        // when it is shown.
        this.lastInstallationProgressPageViewModel.StartBannerIteration();
        return this.lastInstallationProgressPageViewModel as T;
      }

      // Any view model type not handled above is not supported by this repository.
      throw new InvalidOperationException();
    }

    /// <summary>
    /// No page of this installer takes an argument; the argument is ignored.
    /// </summary>
    public override T GetViewModel<T>(object argument)
    {
      return this.GetViewModel<T>();
    }

    /// <summary>
    /// Checks whether the type parameter is meant to create an installation page.
    /// </summary>
    /// <param name="type">
    /// The type of the view model that should be created.
    /// </param>
    /// <returns>
    /// True if the type parameter is meant to create an installation page, otherwise false.
    /// </returns>
    protected virtual bool CheckIsInstallationProgressPageViewModel(Type type)
    {
      return type == typeof(InstallationProgressPageViewModel);
    }

    /// <summary>
    /// Creates an installation page.
    /// </summary>
    /// <param name="productActions">The products which should be installed.</param>
    /// <param name="installationService">The service that should be used to perform the installation.</param>
    /// <param name="bannerInfo"> Describes banners related to the selected products. </param>
    /// <param name="nextStep">The navigation event args specifying the view model that should be loaded after installation completes.</param>
    /// <param name="showDownloadProgress"> Determines whether the download progress should be shown. </param>
    /// <returns>
    /// A view model specifying the installation page that has been created.
    /// </returns>
    protected virtual InstallationProgressPageViewModel CreateInstallationPageViewModel(
       IList<InstallActionBase> productActions,
       InstallationService installationService,
       BannerIterationInfo bannerInfo,
       NavigationEventArgsBase nextStep,
       bool showDownloadProgress)
    {
      var installationPageViewModel = new InstallationProgressPageViewModel(
          productActions,
          installationService, 
          bannerInfo, 
          nextStep,
          showDownloadProgress);

      return this.Container.BuildUp(installationPageViewModel);
    }

    /// <summary>
    /// Checks if the input parameter is a type of <see cref="ProductsOptionsPageViewModel"/>.
    /// </summary>
    /// <param name="type">The type to check.</param>
    /// <remarks>
    /// This virtual method is created to support the <see cref="MixedInstallerMode"/>.
    /// </remarks>
    /// <returns>True if the type is of type <see cref="ProductsOptionsPageViewModel"/>, false otherwise.</returns>
    protected virtual bool CheckIsProductsOptionsPageViewModel(Type type)
    {
      return type == typeof(ProductsOptionsPageViewModel);
    }

    /// <summary>
    /// Gets the options page view model.
    /// </summary>
    /// <returns>
    /// The options page view model.
    /// </returns>
    private ProductsOptionsPageViewModel GetOptionsPageViewModel()
    {
      // The options page is reused so state kept by the view model survives back navigation. On
      // reuse it is given the freshly loaded actions. A new instance gets them through its
      // constructor instead.
      if (this.optionsPageViewModel != null)
      {
        this.optionsPageViewModel.Initialize(this.productActions);
      }
      else
      {
        this.optionsPageViewModel = this.CreateProductsOptionsPageViewModel();
      }

      // BuildUp runs on every request, including for the reused instance.
      return this.Container.BuildUp(this.optionsPageViewModel);
    }

    /// <summary>
    /// Creates the options page view model.
    /// </summary>
    /// <returns>
    /// An instance of the <see cref="ProductsOptionsPageViewModel"/>.
    /// </returns>
    private ProductsOptionsPageViewModel CreateProductsOptionsPageViewModel()
    {
      var productCollection = this.Container.Resolve<ProductCollection>();
      ProductsOptionsPageViewModel viewModel;

      var optionsPageCustomizationText = ConfigurationManager.AppSettings[ProductOptionsPageCustomizationTextSettingKey];

      // With authentication skipped, the options page leads straight to installation and its
      // button reads INSTALL. Otherwise it leads to the authentication page with NEXT.
      if (this.shouldSkipAuthentication)
      {
        viewModel = new ProductsOptionsPageViewModel(
            productActions,
            new NavigationEventArgs(NavigationAction.Back),
            new NavigationEventArgs(NavigationAction.SkipAuthentication),
            InstallButtonText,
            optionsPageCustomizationText,
            productCollection.AdditionalInfo);
      }
      else
      {
        viewModel = new ProductsOptionsPageViewModel(
            productActions,
            new NavigationEventArgs(NavigationAction.Back),
            new NavigationEventArgs(NavigationAction.Authenticate),
            NextButtonText,
            optionsPageCustomizationText,
            productCollection.AdditionalInfo);
      }

      return viewModel;
    }

    /// <summary>
    /// Checks if the authentication page should be skipped.
    /// </summary>
    /// <returns></returns>
    private bool CheckShouldSkipAuthenticationPage()
    {
      var areRememberedCredentialsAvailable = AuthenticationService.Instance.IsRegistrationDataRemembered;

      if (!areRememberedCredentialsAvailable)
      {
        return false;
      }

      // The password argument is a fixed placeholder, and this path only runs when registration
      // data is remembered. Any result other than Success shows the authentication page as usual.
      var authenticationResult = AuthenticationService.Instance.Login(AuthenticationService.Instance.CurrentUserEmail, "not necessary", false, true);
      
      return authenticationResult == AuthenticationResult.Success;
    }

    /// <summary>
    /// Initializes the product actions.
    /// </summary>
    private void InitializeProductActions()
    {
      this.productActions = this.ProductsSelectionPageViewModel.GetPendingProductActions();

      if (this.productActions.Count() == 0)
      {
        throw new InvalidOperationException("No pending actions.");
      }
    }

    /// <summary>
    /// Gets the quick start link action if there is such.
    /// </summary>
    /// <returns>
    /// Quick start link action if there is such, otherwise null.
    /// </returns>
    private ProductQuickStartLinkAction GetQuickStartLinkAction()
    {
      var quickStartProductCode = ConfigurationManager.AppSettings[QuickStartProductCodeSettingKey];

      // SingleOrDefault throws if more than one pending action has the configured code. When the
      // setting is absent, the key compares as null and only matches products whose code is null.
      var quickStartProductAction = 
        this.productActions.SingleOrDefault(a => a.Product.Code == quickStartProductCode);

      if (quickStartProductAction == null)
      {
        return null;
      }

      var linkHelper = new QuickStartLinkHelper();

      var link = linkHelper.GetQuickStartLink(quickStartProductAction.Product);

      // A product can match without having a link, in which case no quick start action is offered.
      if (link != null)
      {
        return new ProductQuickStartLinkAction(quickStartProductAction.Product, link.LinkTitle, link.LinkPath);
      }

      return null;
    }

    /// <summary>
    /// Gets an installation summary of products which have canceled before starting the installation.
    /// </summary>
    /// <returns>
    /// An instance of the <see cref="InstallationSummary"/> class.
    /// </returns>
    private InstallationSummary GetProductsCanceledBeforeStartingInstallationSummary()
    {
      // Create a summary containing only not-installed products.
      var installationSummary = new InstallationSummary();

      // When the summary isn't loaded, the user has canceled the products before starting the installation.
      var selectedProductsToBeInstalled =
        this.ProductsSelectionPageViewModel.ProductsSelector.GetNotBlockedSelectedProducts()
          .Select(p => p.Product).ToArray();

      // Only products that are selected and not blocked are listed, so blocked selections do not
      // appear in the canceled summary.
      foreach (var selectedProduct in selectedProductsToBeInstalled)
      {
        installationSummary.Add(new ActionSummary(selectedProduct, FinishState.Cancelled, null, ActionSummary.ActionType.Install));
      }

      return installationSummary;
    }
        
    private void TrackAutomaticLogin()
    {
      this.trackingService.LogUserAuthenticationAsync(UserAuthentication.LoginType);
    }

    /// <summary>
    /// Sends the tracking events for selected products to be installed and all options that are selected for them.
    /// </summary>
    private void TrackSelection()
    {
      ProductVersion[] webInstallerProductVersionsToBeInstalled = null;
      // Each step is wrapped on its own so one failing metric does not stop the rest. If
      // collecting the products fails, the array stays null. Each later step then fails and is
      // reported separately.
      this.SafeExecute(() =>
        {
           webInstallerProductVersionsToBeInstalled =
               this.ProductsSelectionPageViewModel.ProductsSelector.GetNotBlockedSelectedProducts()
                .Select(p => p.Product)
                .ToArray();
        });

      this.SafeExecute(() => 
        {
          this.TrackProductsToBeInstalled(webInstallerProductVersionsToBeInstalled);
        });

      this.SafeExecute(() =>
        {
          this.TrackCollectionDefaultProducts(webInstallerProductVersionsToBeInstalled);
        });

      this.SafeExecute(() =>
        {
          this.TrackRecommendedProducts(webInstallerProductVersionsToBeInstalled);
        });

      this.SafeExecute(() =>
        {
          this.TrackFeatureSelectionChanged(webInstallerProductVersionsToBeInstalled);
        });
      this.SafeExecute(() =>
        {
          this.TrackOverallDemosSelection(webInstallerProductVersionsToBeInstalled);
        });
      this.SafeExecute(() =>
        {
          this.TrackPerProductDemosSelection(webInstallerProductVersionsToBeInstalled);
        });
      this.SafeExecute(() =>
        {
          this.TrackOverallVSIntegrationSelection(webInstallerProductVersionsToBeInstalled);
        });
      this.SafeExecute(() =>
        {
          this.TrackPerProductVSIntegrationSelection(webInstallerProductVersionsToBeInstalled);
        });
      this.SafeExecute(() =>
        {
          this.TrackInstallControlPanelOptionDefaultValueChanged();
        });
    }

    private void TrackProductsToBeInstalled(ProductVersion[] productsToBeInstalled)
    {
      var productsToBeInstalledCodes = productsToBeInstalled.Select(p => p.Code).ToArray();
       
      foreach (var productCode in productsToBeInstalledCodes)
      {
        this.metricsService.TrackProductInstallation(productCode);
      }
    }

    private void TrackCollectionDefaultProducts(ProductVersion[] productsToBeInstalled)
    {
      var productCollection = this.Container.Resolve<ProductCollection>();

      // Every product that is checked by default in the collection gets exactly one event: true if
      // it is about to be installed, false if the user left it out.
      var collectionDefaultProductsCodes =
        productCollection.Products.Where(p => p.LatestVersion.IsCheckedByDefault).Select(p => p.Code).ToArray();
      
      foreach (var productCode in collectionDefaultProductsCodes)
      {
        if (productsToBeInstalled.Select(p => p.Code).Contains(productCode))
        {
          this.metricsService.TrackCollectionDefaultProductInstalled(productCode, true);
        }
        else
        {
          this.metricsService.TrackCollectionDefaultProductInstalled(productCode, false);
        }
      }
    }

    private void TrackRecommendedProducts(ProductVersion[] productsToBeInstalled)
    {
      var productCollection = this.Container.Resolve<ProductCollection>();

      // Only Highlighted products count as recommended. Each one reports whether it is about to be
      // installed.
      var recommendedProductsCodes =
        productCollection.Products.Where(
            p => p.LatestVersion.SelectionType == ProductType.Highlighted).Select(p => p.Code).ToArray();

      foreach (var productCode in recommendedProductsCodes)
      {
        if (productsToBeInstalled.Select(p => p.Code).Contains(productCode))
        {
          this.metricsService.TrackRecommendedProductInstalled(productCode, true);
        }
        else
        {
          this.metricsService.TrackRecommendedProductInstalled(productCode, false);
        }
      }
    }

    private void TrackFeatureSelectionChanged(ProductVersion[] productsToBeInstalled)
    {
      // This is true when any visible feature of any product differs from its default. For
      // example, one product with demos unselected where the default was selected gives true.
      var isAnyNonDefaultFeatureSelected =
        productsToBeInstalled.SelectMany(p => p.VisibleFeatureSet.VisibleFeatures)
          .Where(f => f.IsSelected != f.DefaultSelection).Any();

      this.metricsService.TrackFeatureSelectionChanged(isAnyNonDefaultFeatureSelected);
    }

    private void TrackOverallDemosSelection(ProductVersion[] productsToBeInstalled)
    {
      var productsWithDemosFeature =
        productsToBeInstalled.Where(p => p.VisibleFeatureSet.VisibleFeatures.Any(f => f.GlobalFeatureId == "Demos")).ToArray();

      // This needs to be tracked just for Web Installer products.
      if (productsWithDemosFeature.Count() == 0)
      {
        return;
      }

      // This is true when at least one product with a Demos feature has it selected. The product
      // does not need to have every Demos feature selected.
      var isAnyDemosSelected =
        productsWithDemosFeature.SelectMany(p => p.VisibleFeatureSet.VisibleFeatures)
          .Where(f => f.IsSelected && f.GlobalFeatureId == "Demos").Any();

      this.metricsService.TrackFeatureSelectionAnyDemosSelected(isAnyDemosSelected);
    }

    private void TrackPerProductDemosSelection(ProductVersion[] products)
    {
      var productsWithDemosFeature =
        products.Where(p => p.VisibleFeatureSet.VisibleFeatures.Any(f => f.GlobalFeatureId == "Demos")).ToArray();

      foreach (var product in productsWithDemosFeature)
      {
        // This reports one event per product that offers Demos, with its own selection state.
        var isDemoFeatureSelected =
          product.VisibleFeatureSet.VisibleFeatures.Where(f => f.IsSelected && f.GlobalFeatureId == "Demos").Any();

        this.metricsService.TrackFeatureSelectionProductDemosSelected(product.Code, isDemoFeatureSelected);
      }
    }

    private void TrackOverallVSIntegrationSelection(ProductVersion[] products)
    {
      // Each Visual Studio version is evaluated independently, using the matching global feature
      // id.
      this.TrackOverallVSIntegrationSelection(
          products, "2005", "Vs2005Integration");
      this.TrackOverallVSIntegrationSelection(
          products, "2008", "Vs2008Integration");
      this.TrackOverallVSIntegrationSelection(
          products, "2010", "Vs2010Integration");
      this.TrackOverallVSIntegrationSelection(
          products, "2012", "Vs2012Integration");
      this.TrackOverallVSIntegrationSelection(
          products, "2013", "Vs2013Integration");
      this.TrackOverallVSIntegrationSelection(
          products, "2015", "Vs2015Integration");
    }

    private void TrackPerProductVSIntegrationSelection(ProductVersion[] products)
    {
      this.TrackPerProductVSIntegrationSelection(
          products, "2005", "Vs2005Integration");
      this.TrackPerProductVSIntegrationSelection(
          products, "2008", "Vs2008Integration");
      this.TrackPerProductVSIntegrationSelection(
          products, "2010", "Vs2010Integration");
      this.TrackPerProductVSIntegrationSelection(
          products, "2012", "Vs2012Integration");
      this.TrackPerProductVSIntegrationSelection(
          products, "2013", "Vs2013Integration");
      this.TrackPerProductVSIntegrationSelection(
          products, "2015", "Vs2015Integration");
    }

    private void TrackOverallVSIntegrationSelection(
        ProductVersion[] products, string vsversion, string featureId)
    {
      // All() is true for an empty sequence. So a product without this feature counts as
      // unavailable, and when no product has the feature, or the list is empty, the version is
      // reported as unavailable. For example, products A (feature blocked) and B (no feature)
      // report unavailable. If A's feature is not blocked, the selection metric is sent instead.
      if (products.All(p => p.VisibleFeatureSet.VisibleFeatures.Where(f => f.GlobalFeatureId == featureId).All(f => f.HasInstallationBlockingIssues)))
      {
        this.metricsService.TrackFeatureSelectionAnyVSIntegrationUnavailable(vsversion);
        return;
      }

      var productsWithFeature =
        products.Where(p => p.VisibleFeatureSet.VisibleFeatures.Any(f => f.GlobalFeatureId == featureId)).ToArray();

      // The selection metric is only sent for products that actually expose the feature.
      if (productsWithFeature.Count() == 0)
      {
        return;
      }

      var isIntegrationSelected =
        productsWithFeature.SelectMany(p => p.VisibleFeatureSet.VisibleFeatures)
          .Where(f => f.IsSelected && f.GlobalFeatureId == featureId)
          .Any();

      this.metricsService.TrackFeatureSelectionAnyVSIntegrationSelected(vsversion, isIntegrationSelected);
    }

    private void TrackPerProductVSIntegrationSelection(
        ProductVersion[] products, string vsversion, string featureId)
    {
      var productsWithFeature =
        products.Where(p => p.VisibleFeatureSet.VisibleFeatures.Any(f => f.GlobalFeatureId == featureId)).ToArray();

      foreach (var product in productsWithFeature)
      {
        var productFeatures = product.VisibleFeatureSet.VisibleFeatures;

        // A product whose every instance of this feature has blocking issues is reported as
        // unavailable. It is then skipped, so it never also gets a selected/not-selected event.
        if(productFeatures.Where(f => f.GlobalFeatureId == featureId).All(f => f.HasInstallationBlockingIssues))
        {
            this.metricsService.TrackFeatureSelectionProductVSIntegrationUnavailable(vsversion, product.Code);
            continue;
        }

        var isIntegrationSelected = productFeatures.Where(f => f.IsSelected && f.GlobalFeatureId == featureId).Any();
       
        this.metricsService.TrackFeatureSelectionProductVSIntegrationSelected(vsversion, product.Code, isIntegrationSelected);
      }
    }

    private void TrackInstallControlPanelOptionDefaultValueChanged()
    {
      if (this.ProductsSelectionPageViewModel.ControlPanelViewModel != null)
      {
        // The option is counted as changed when it is unchecked, so this treats checked as the
        // default value. Nothing is sent when the selection page has no control panel option.
        var isCheckedByDefaultChanged = !this.ProductsSelectionPageViewModel.ControlPanelViewModel.IsChecked;
        this.metricsService.TrackInstallControlPanelOptionDefaultValueChanged(isCheckedByDefaultChanged);
      }
    }

    private void SafeExecute(Action action)
    {
      try
      {
        action();
      }
      catch (Exception ex)
      {
        // The error is reported asynchronously and not awaited, and the exception is swallowed.
        // Tracking failures therefore never block navigation to the installation page.
        this.metricsReporter.ReportAsync(ex, "PageViewModelRepositoryError");
      }
    }
  }
}
