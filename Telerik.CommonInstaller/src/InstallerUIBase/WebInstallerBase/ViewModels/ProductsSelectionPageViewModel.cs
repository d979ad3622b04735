namespace Telerik.CommonInstaller.InstallerUIBase.WebInstallerBase.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Input;

    using Telerik.CommonInstaller.Application;
    using Telerik.CommonInstaller.Application.Actions;
    using Telerik.CommonInstaller.Application.DataModel;
    using Telerik.CommonInstaller.Application.Estimation;
    using Telerik.CommonInstaller.Application.Estimation.DiskCost;
    using Telerik.CommonInstaller.Application.Services;
    using Telerik.CommonInstaller.DataAccess.Events;
    using Telerik.CommonInstaller.InstallerUIBase.Dialogs.Interfaces;
    using Telerik.CommonInstaller.InstallerUIBase.Dialogs.ViewModels;
    using Telerik.CommonInstaller.InstallerUIBase.Helpers;
    using Telerik.CommonInstaller.InstallerUIBase.Navigation;
    using Telerik.CommonInstaller.InstallerUIBase.ViewModels;
    using Telerik.CommonInstaller.InstallerUIBase.WebInstallerBase.Navigation;
    using Telerik.CommonInstaller.WebInstaller.Controls.ViewModels;

    /// <summary>
    /// The ViewModel associated with the Product Selection Page.
    /// </summary>
    public class ProductsSelectionPageViewModel : NavigationPageViewModel
    {
        private readonly DelegateCommand navigateNextCommand;

        private readonly DelegateCommand showEstimationDetailsCommand;

        private readonly DelegateCommand checkPrivacyPolicyCommand;

        private readonly IInstallerDialogService dialogService;

        private readonly IEstimationDetailsDialogService estimationDetailsService;

        private readonly IPackageEstimationRetriever packageEstimationRetriever;

        private CollectionViewModel productSelectorViewModel;

        private double totalEstimation;

        private bool navigationPending;

        /// <summary>
        ///  Initializes a new instance of the <see cref="ProductsSelectionPageViewModel" /> class.
        /// </summary>
        public ProductsSelectionPageViewModel()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ProductsSelectionPageViewModel"/> class without
        /// an estimation details dialog service.
        /// </summary>
        /// <param name="productCollection">
        /// The collection of products to be displayed and managed. 
        /// </param>
        /// <param name="dialogService">
        /// The dialog service to use for showing popups providing information to the user. 
        /// </param>
        /// <param name="packageEstimationRetriever">
        /// The service to use for getting download size estimation for the different products. 
        /// </param>
        /// <param name="diskSpaceEstimationHelper">
        /// The service to use for disk size estimations. 
        /// </param>
        public ProductsSelectionPageViewModel(ProductCollection productCollection, IInstallerDialogService dialogService, IPackageEstimationRetriever packageEstimationRetriever, IActionDiskSpaceEstimationHelper diskSpaceEstimationHelper)
            : this (productCollection, dialogService, packageEstimationRetriever, diskSpaceEstimationHelper, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ProductsSelectionPageViewModel"/> class with services that allow
        /// the control of the presence of the Estimate Details view.
        /// </summary>
        /// <param name="productCollection">
        /// The collection of products to be displayed and managed. 
        /// </param>
        /// <param name="dialogService">
        /// The dialog service to use for showing popups providing information to the user. 
        /// </param>
        /// <param name="packageEstimationRetriever">
        /// The service to use for getting download size estimation for the different products. 
        /// </param>
        /// <param name="diskSpaceEstimationHelper">
        /// The service to use for disk size estimations. 
        /// </param>
        /// <param name="estimationDetailsService">
        /// The service to use for displaying the download size estimation details to the user. 
        /// </param>
        public ProductsSelectionPageViewModel(ProductCollection productCollection, IInstallerDialogService dialogService, IPackageEstimationRetriever packageEstimationRetriever, IActionDiskSpaceEstimationHelper diskSpaceEstimationHelper, IEstimationDetailsDialogService estimationDetailsService)
        {
            this.dialogService = dialogService;
            this.packageEstimationRetriever = packageEstimationRetriever;
            this.DiskSpaceEstimationHelper = diskSpaceEstimationHelper;
            this.estimationDetailsService = estimationDetailsService;
            this.EstimationDetailsViewModel = new EstimationDetailsWindowViewModel();

            // The selector must exist before estimates are computed, since UpdateEstimates reads
            // it through ProductsSelector.
            this.productSelectorViewModel = this.GetProductSelectorViewModel(productCollection);
            // Estimates are computed once now and again on every selection change, so
            // TotalEstimation and the details stay in step with the selection.
            this.UpdateEstimates();

            this.productSelectorViewModel.SelectedProductsChanged += (s, e) => this.UpdateNavigateNextCommandCanExecute();
            this.productSelectorViewModel.SelectedProductsChanged += (s, e) => this.UpdateEstimates();

            // UpdateNavigateNextCommandCanExecute writes to this command. Selection-change
            // handlers registered above could call it before this line, so the command must exist
            // before any selection change fires.
            this.navigateNextCommand = new DelegateCommand(this.PreviewSelection);
            this.checkPrivacyPolicyCommand = new DelegateCommand(this.CheckPrivacyPolicy);
            this.showEstimationDetailsCommand = new DelegateCommand(this.ShowEstimationDetails);

            // Sets the initial enabled state, because the constructor preselection may not raise
            // SelectedProductsChanged.
            this.UpdateNavigateNextCommandCanExecute();
        }

        /// <summary>
        /// Gets or sets the total estimated size of the download.
        /// </summary>
        public double TotalEstimation
        {
            get
            {
                return this.totalEstimation;
            }

            set
            {
                // Exact double equality avoids raising a change notification when a recalculation
                // gives the same total.
                if (this.totalEstimation == value)
                {
                    return;
                }

                this.totalEstimation = value;
                this.RaisePropertyChanged("TotalEstimation");
            }
        }

        /// <summary>
        /// Gets a command to move to the next page.
        /// </summary>
        public ICommand NavigateNextCommand
        {
            get
            {
                return this.navigateNextCommand;
            }
        }

        /// <summary>
        /// Gets a command that displays a view with the estimation breakdown per package.
        /// </summary>
        public ICommand ShowEstimationDetailsCommand
        {
            get
            {
                return this.showEstimationDetailsCommand;
            }
        }

        /// <summary>
        /// Gets a command to open Privacy Policy.
        /// </summary>
        public ICommand PPUriCommand
        {
            get
            {
                return this.checkPrivacyPolicyCommand;
            }
        }

        /// <summary>
        /// Gets or sets a CollectionViewModel representing a collection of all available products.
        /// </summary>
        public virtual CollectionViewModel ProductsSelector
        {
            get
            {
                return this.productSelectorViewModel;
            }

            set
            {
                // Replacing the selector does not move the SelectedProductsChanged handlers.
                // Estimates and the next command's state keep following the old instance.
                this.productSelectorViewModel = value;
                this.RaisePropertyChanged("ProductsSelector");
            }
        }

        /// <summary>
        /// Gets or sets a view model for the view used for displaying breakdown of the estimated size for the selected products.
        /// </summary>
        public EstimationDetailsWindowViewModel EstimationDetailsViewModel { get; set; }

        /// <summary>
        /// Gets the Disk Space Estimation Helper.
        /// </summary>
        protected IActionDiskSpaceEstimationHelper DiskSpaceEstimationHelper { get; private set; }

        /// <summary>
        /// This is a wrapper over the ProductSelector.GetNotBlockedSelectedProductActions
        /// method. The wrapper gives the option the list to be filtered later.
        /// </summary>
        /// <returns>
        /// The not blocked selected actions to install.
        /// </returns>
        public virtual IList<InstallActionBase> GetPendingProductActions()
        {
            var productActions = this.ProductsSelector.GetNotBlockedSelectedProductActions().ToList();
            // With nothing selected, the result is an empty list and the control panel action is
            // not added, so estimates drop to the empty-selection values.
            if (!productActions.Any())
            {
                return new List<InstallActionBase>();
            }

            // When one is available, the control panel install is added to any non-empty
            // selection, so it is counted in estimates and previews.
            var controlPanelAction = UtilityProductService.GetControlPanelInstallAction();
            if (controlPanelAction != null)
            {
                productActions.Add(controlPanelAction);
            }

            return productActions;
        }

        /// <summary>
        /// Gets the products selections needed for the session info.
        /// </summary>
        /// <returns>
        /// An IEnumerable of the corresponding ProductSelection instances.
        /// </returns>
        public IEnumerable<ProductSelection> GetProductsSelections()
        {
            return ProductsSelector.Products.Select(p => p.GetProductSelection());
        }

        /// <summary>
        /// Performs the same as the base implementation and changes the state of the command, depending on whether 
        /// there is a navigation action in progress or not.
        /// </summary>
        /// <param name="navigationPending">True if there is a navigation action in progress.</param>
        public override void SetNavigationPending(bool navigationPending)
        {
            // The base state is updated first. This class keeps its own flag because the next
            // command's state also depends on the selection.
            base.SetNavigationPending(navigationPending);
            this.navigationPending = navigationPending;
            this.UpdateNavigateNextCommandCanExecute();
        }

        /// <summary>
        /// Gets an instance of a view model containing all currently available products.
        /// </summary>
        /// <param name="productCollection">The collection of products to be wrapped in a view model.</param>
        /// <returns>An instance of a view model containing all currently available products.</returns>
        protected virtual CollectionViewModel GetProductSelectorViewModel(ProductCollection productCollection)
        {
            return new CollectionViewModel(productCollection);
        }

        /// <summary>
        /// This method needs to be overridden to return the appropriate navigation action
        /// according to the concrete type of navigation to the products preview page view.
        /// (E.g. Load or Install).
        /// </summary>
        /// <returns>
        /// A <see cref="NavigationAction"/> enum instance.
        /// </returns>
        protected virtual NavigationAction GetNextNavigationAction()
        {
            return NavigationAction.Preview;
        }

        /// <summary>
        /// This method checks if the navigation to the next page is possible.
        /// By default it checks if a product has been selected.
        /// It can be overridden to return a different condition.
        /// </summary>
        /// <returns>
        /// The Boolean value for enable/disable associated control.
        /// </returns>
        protected virtual bool CheckShouldNavigateToNextPage()
        {
            // Blocked products are ignored, so a selection made only of blocked products keeps the
            // next command disabled.
            return this.productSelectorViewModel.GetNotBlockedSelectedProducts().Count() > 0;
        }

        /// <summary>
        /// This method is invoked to start the products preview sequence. The easiest 
        /// way to override the behaviour of this class is to override the CheckShouldNavigateToNextPage
        /// and the GetNextNavigationAction virtual methods.
        /// </summary>
        /// <param name="param">
        /// NavigateNextCommand does not need the param.
        /// </param>
        protected virtual void PreviewSelection(object param)
        {
            var selectedProductsVersions = this.productSelectorViewModel
                                               .GetNotBlockedSelectedProducts()
                                               .Select(p => p.Product);
            // Navigation happens only when CheckPrerequisitesConsent returns true through the
            // dialog service. Otherwise the user stays on this page.
            if (PrerequisitesConsentChecker.CheckPrerequisitesConsent(selectedProductsVersions, dialogService))
            {
                this.Navigate(new NavigationEventArgs(this.GetNextNavigationAction()));
            }
        }

        /// <summary>
        /// Changes the state of the NavigateNextCommand depending on whether a product selection is currently valid.
        /// </summary>
        protected virtual void UpdateNavigateNextCommandCanExecute()
        {
            var canExecute = this.CheckShouldNavigateToNextPage();
            // The command is enabled only with a valid selection and no navigation in progress.
            this.navigateNextCommand.CanExecute = canExecute && !this.navigationPending;
        }

        private void UpdateEstimates()
        {
            var productActions = this.GetPendingProductActions();
            // The per-package breakdown and the total are taken from the same action list, which
            // includes the control panel action when one is added.
            this.EstimationDetailsViewModel.Populate(this.packageEstimationRetriever.GetEstimationsPerPackage(productActions));
            this.TotalEstimation = this.DiskSpaceEstimationHelper.GetTotalDiskSpaceEstimate(productActions);
        }

        private void ShowEstimationDetails(object param)
        {
            if (this.estimationDetailsService == null)
            {
                return;
            }

            this.estimationDetailsService.ShowEstimationDetailsDialog(this.EstimationDetailsViewModel);
        }

        private void CheckPrivacyPolicy(object obj)
        {
            BrowserService.Instance.TryOpenUrl(TelerikWebsiteLinks.Instance.PrivacyPolicyUri);
        }
    }
}
