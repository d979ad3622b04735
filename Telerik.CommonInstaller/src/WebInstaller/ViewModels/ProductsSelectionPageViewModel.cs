/*
 * Backs the product selection page: it wraps the product collection in a selector view model and
 * keeps the install command and disk-space figures in step with the selection. Each change to the
 * selected products re-enables or disables the install command and recomputes the estimates. The
 * estimates come from the pending actions, which are the selected non-blocked products plus any
 * missing utility products. The install command first asks for consent to prerequisites and only
 * then navigates to the preview page. A details dialog and a privacy-policy link are the other two
 * commands.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.CommonInstaller.Application;
using Telerik.CommonInstaller.Application.Actions;
using Telerik.CommonInstaller.Application.DataModel;
using Telerik.CommonInstaller.Application.DataModel.WebInstaller;
using Telerik.CommonInstaller.Application.DiskCostEstimation;
using Telerik.CommonInstaller.Application.Services;
using Telerik.CommonInstaller.InstallerUIBase.Dialogs.Interfaces;
using Telerik.CommonInstaller.InstallerUIBase.Helpers;
using Telerik.CommonInstaller.InstallerUIBase.Navigation;
using Telerik.CommonInstaller.WebInstaller.Controls.ViewModels;
using Telerik.CommonInstaller.WebInstaller.Navigation;

namespace Telerik.CommonInstaller.WebInstaller.ViewModels
{
    public class ProductsSelectionPageViewModel : NavigationPageViewModel
    {
        private readonly DelegateCommand installCommand;
        private readonly DelegateCommand showEstimationDetailsCommand;
        private readonly DelegateCommand checkPrivacyPolicyCommand;
        private readonly IInstallerDialogService dialogService;
        private readonly IEstimationDetailsDialogService estimationDetailsService;
        private readonly IPackageEstimationRetriever packageEstimationRetriever;
        private readonly IActionDiskSpaceEstimationHelper diskSpaceEstimationHelper;
        private CollectionViewModel productSelectorViewModel;
        /// <summary>
        /// Holds the per-package figures from the latest UpdateEstimates, and is shown unchanged by
        /// the details dialog.
        /// </summary>
        private IEnumerable<IPackageEstimate> packageEstimations;
        /// <summary>
        /// Total disk space from the latest UpdateEstimates.
        /// </summary>
        private double totalEstimation;
        private bool navigationPending;
        private bool trackingEnabled;

        public ProductsSelectionPageViewModel()
        {
        }

        public ProductsSelectionPageViewModel(ProductCollection productCollection, 
                IInstallerDialogService dialogService, 
                IPackageEstimationRetriever packageEstimationRetriever,
                IActionDiskSpaceEstimationHelper diskSpaceEstimationHelper) :
                this(productCollection, dialogService, packageEstimationRetriever, diskSpaceEstimationHelper, null)
        {

        }

        public ProductsSelectionPageViewModel(ProductCollection productCollection,
                IInstallerDialogService dialogService,
                IPackageEstimationRetriever packageEstimationRetriever,
                IActionDiskSpaceEstimationHelper diskSpaceEstimationHelper,
                IEstimationDetailsDialogService estimationDetailsService)
        {
            this.dialogService = dialogService;
            this.packageEstimationRetriever = packageEstimationRetriever;
            this.diskSpaceEstimationHelper = diskSpaceEstimationHelper;
            // May be null when the four-argument constructor is used, in which case the
            // estimation details command is disabled.
            this.estimationDetailsService = estimationDetailsService;
            this.productSelectorViewModel = new CollectionViewModel(productCollection);
            // Computed once up front, so the figures exist before any selection change fires.
            this.UpdateEstimates();

            // Both handlers run on every selection change: the command state is refreshed first,
            // then the estimates.
            this.productSelectorViewModel.SelectedProductsChanged += (s, e) => this.UpdateInstallCommandCanExecute();
            this.productSelectorViewModel.SelectedProductsChanged += (s, e) => this.UpdateEstimates();

            this.installCommand = new DelegateCommand(PreviewSelection);
            this.checkPrivacyPolicyCommand = new DelegateCommand(this.CheckPrivacyPolicy);
            this.showEstimationDetailsCommand = new DelegateCommand(ShowEstimationDetails);
            // The details button is disabled when no dialog service was supplied.
            this.showEstimationDetailsCommand.CanExecute = this.estimationDetailsService != null;

            this.TrackingEnabled = true;

            UpdateInstallCommandCanExecute();
        }

        public double TotalEstimation
        {
            get
            {
                return totalEstimation;
            }

            set
            {
                // The equality check avoids raising change notifications when a recalculation
                // gives the same total.
                if (totalEstimation == value)
                {
                    return;
                }

                totalEstimation = value;
                RaisePropertyChanged("TotalEstimation");
            }
        }

        public bool TrackingEnabled
        {
            get
            {
                return trackingEnabled;
            }

            set
            {
                if (trackingEnabled == value)
                {
                    return;
                }

                trackingEnabled = value;
                RaisePropertyChanged("TrackingEnabled");
            }
        }

		public System.Windows.Input.ICommand InstallCommand
        {
            get
            {
                return this.installCommand;
            }
        }

        public System.Windows.Input.ICommand ShowEstimationDetailsCommand
        {
            get
            {
                return this.showEstimationDetailsCommand;
            }
        }

        public System.Windows.Input.ICommand PPUriCommand
        {
            get
            {
                return this.checkPrivacyPolicyCommand;
            }
        }

        public virtual CollectionViewModel ProductsSelector
        {
            get
            {
                return this.productSelectorViewModel;
            }
            set
            {
                // Assigning a new selector raises a notification but does not attach the
                // SelectedProductsChanged handlers that the constructor added.
                this.productSelectorViewModel = value;
                this.RaisePropertyChanged("ProductsSelector");
            }
        }

        protected IActionDiskSpaceEstimationHelper DiskSpaceEstimationHelper
        {
            get
            {
                return this.diskSpaceEstimationHelper;
            }
        }

        public InstallActionBase[] GetPendingProductActions()
        {
            // Blocked products are excluded from both the pending actions and the estimates.
            var selectedProductActions = this.ProductsSelector.GetNotBlockedSelectedProductActions();
            if (!selectedProductActions.Any())
            {
                // With nothing selected, no utility actions are added, so the estimates are
                // computed over an empty array.
                return new InstallActionBase[] { };
            }

            var utilitiesActions = UtilityProductService.Instance.GetMissingUtilityProductsInstallActions();

            // Union also drops duplicate actions, so a utility that is already among the selected
            // actions appears only once.
            var pendingProductActions = selectedProductActions.Union(utilitiesActions).ToArray();
            return pendingProductActions;
        }

        public override void SetNavigationPending(bool navigationPending)
        {
            base.SetNavigationPending(navigationPending);
            this.navigationPending = navigationPending;
            this.UpdateInstallCommandCanExecute();
        }

        private void UpdateInstallCommandCanExecute()
        {
            // Enabled only when at least one non-blocked product is selected and no navigation is
            // in progress.
            var hasProductSelected = this.productSelectorViewModel.GetNotBlockedSelectedProducts().Count() > 0;
            this.installCommand.CanExecute = hasProductSelected && !navigationPending;
        }

        private void PreviewSelection(object param)
        {
            var selectedProductVersions = this.productSelectorViewModel.GetNotBlockedSelectedProducts().Select(p => p.Product).Cast<ProductVersionBase>(); 

            // The checker receives the dialog service so it can prompt the user. A false result
            // leaves the user on this page.
            bool consentForPrerequisitesIsGiven = PrerequisitesConsentChecker.CheckPrerequisitesConsent(selectedProductVersions, this.dialogService);

            if (consentForPrerequisitesIsGiven)
            {
                this.Navigate(new NavigationEventArgs(NavigationAction.Preview));
            }
        }

        private void UpdateEstimates()
        {
            var productActions = GetPendingProductActions();
            this.packageEstimations = this.packageEstimationRetriever.GetInstallationDetails(productActions);
            this.TotalEstimation = this.diskSpaceEstimationHelper.GetTotalDiskSpaceEstimate(productActions);
        }

        private void ShowEstimationDetails(object param)
        {
            // Also guards direct calls when the command's CanExecute was set false.
            if (estimationDetailsService == null)
            {
                return;
            }

            estimationDetailsService.ShowEstimationDetailsDialog(packageEstimations);
        }

        private void CheckPrivacyPolicy(object obj)
        {
            BrowserService.Instance.TryOpenUrl(TelerikWebsiteLinks.PrivacyPolicyUri);
        }
    }
}
