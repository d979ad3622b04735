/*
 * Backs the product selection page of the web installer and adds a utilities category holding a
 * single control panel product, whose selection follows the regular product selection. It reads
 * once whether metrics are active and exposes a toggle that starts out equal to that. When the
 * user tries to move on before navigation is allowed, it shows a hint on the Next button for about
 * three and a half seconds. The pending install actions it returns are the selected, non-blocked
 * product actions, plus the control panel action when that item is checked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using Unity;
using Telerik.CommonInstaller.Application.Actions;
using Telerik.CommonInstaller.Application.Estimation;
using Telerik.CommonInstaller.Application.DataModel;
using Telerik.CommonInstaller.Application.Estimation.DiskCost;
using Telerik.CommonInstaller.Application.Metrics;
using Telerik.CommonInstaller.Application.Services;
using Telerik.CommonInstaller.InstallerUIBase.Dialogs.Interfaces;
using Telerik.CommonInstaller.InstallerUIBase.WebInstallerBase;
using Telerik.CommonInstaller.InstallerUIBase.WebInstallerBase.Navigation;
using Telerik.CommonInstaller.InstallerUIBase.WebInstallerBase.ViewModels;
using Telerik.CommonInstaller.WebInstaller.Controls.ViewModels;

namespace Telerik.CommonInstaller.WebInstaller.ViewModels
{
    public class WebInstallerProductSelectionViewModel : ProductsSelectionPageViewModel
    {
        #region Fields

        private readonly InstallActionBase controlPanelInstallAction;

        private bool trackingActive;
        private bool trackingEnabled;
        private bool shouldShowNextButtonHint;

        #endregion

        #region C-tor

        /// <summary>
        /// The container uses this constructor, which fetches the control panel install action
        /// itself. A null action means no control panel item is offered.
        /// </summary>
        [InjectionConstructor]
        public WebInstallerProductSelectionViewModel(ProductCollection productCollection,
            IInstallerDialogService dialogService, IPackageEstimationRetriever packageEstimationRetriever, IActionDiskSpaceEstimationHelper diskSpaceEstimationHelper, IEstimationDetailsDialogService estimationDetailsService,
            ICheckIsMetricsServiceActive metricsServiceActiveChecker)
            : this(productCollection, dialogService, packageEstimationRetriever, diskSpaceEstimationHelper, estimationDetailsService, metricsServiceActiveChecker,
                UtilityProductService.GetControlPanelInstallAction())
        {
        }

        public WebInstallerProductSelectionViewModel(ProductCollection productCollection,
            IInstallerDialogService dialogService, IPackageEstimationRetriever packageEstimationRetriever, IActionDiskSpaceEstimationHelper diskSpaceEstimationHelper, IEstimationDetailsDialogService estimationDetailsService,
            ICheckIsMetricsServiceActive metricsServiceActiveChecker, InstallActionBase controlPanelInstallAction)
            : base(productCollection, dialogService, packageEstimationRetriever, diskSpaceEstimationHelper, estimationDetailsService)
        {
            this.PageName = "ProductsSelectionPage";
            this.PageNumber = 1;
            // TrackingActive is fixed at construction from the checker, while TrackingEnabled
            // starts at the same value and can later be changed through its public setter.
            this.TrackingActive = metricsServiceActiveChecker.CheckIsMetricsServiceActive();
            this.TrackingEnabled = this.TrackingActive;
            this.controlPanelInstallAction = controlPanelInstallAction;
            // The list must exist before InitializeControlPanelViewModel, which adds the control
            // panel item to it.
            this.UtilityProducts = new List<ProductViewModel>();

            this.InitializeControlPanelViewModel();
        }

        #endregion

        #region Public properties

        public bool TrackingActive
        {
            get
            {
                return this.trackingActive;
            }

            private set
            {
                this.trackingActive = value;
            }
        }

        public bool TrackingEnabled
        {
            get
            {
                return this.trackingEnabled;
            }

            set
            {
                if (this.trackingEnabled == value)
                {
                    return;
                }

                this.trackingEnabled = value;
                this.RaisePropertyChanged(@"TrackingEnabled");
            }
        }

        public bool ShouldShowNextButtonHint
        {
            get
            {
                return this.shouldShowNextButtonHint;
            }
            set
            {
                if (this.shouldShowNextButtonHint == value)
                {
                    return;
                }

                this.shouldShowNextButtonHint = value;
                this.RaisePropertyChanged(@"ShouldShowNextButtonHint");
            }
        }

        public IList<ProductViewModel> UtilityProducts { get; private set; }

        public bool ShouldShowUtilitiesCategory
        {
            get
            {
                // True only when InitializeControlPanelViewModel added the control panel item,
                // since nothing else in this class adds to the list.
                return this.UtilityProducts.Any();
            }
        }

        public ControlPanelProductViewModel ControlPanelViewModel { get; private set; }

        #endregion

        public override IList<InstallActionBase> GetPendingProductActions()
        {
            IEnumerable<InstallActionBase> installActions = this.ProductsSelector.GetNotBlockedSelectedProductActions();

            List<InstallActionBase> selectedInstallActions = installActions.ToList();

            // The control panel action is appended last, after the product actions, and only when
            // its item exists and is checked.
            if (this.ControlPanelViewModel != null && this.ControlPanelViewModel.IsChecked)
            {
                selectedInstallActions.Add(this.controlPanelInstallAction);
            }

            return selectedInstallActions;
        }

        protected override void PreviewSelection(object param)
        {
            // When navigation is not yet allowed, the selection is not previewed and the hint is
            // shown instead.
            if (this.CheckShouldNavigateToNextPage())
            {
                base.PreviewSelection(param);
            }
            else
            {
                this.ShowNextButtonHintAsync();
                this.RaisePropertyChanged("ShouldShowNextButtonHint");
            }
        }

        protected override void UpdateNavigateNextCommandCanExecute()
        {
            // Once navigation becomes possible, the hint is hidden at once instead of waiting for
            // its timer.
            if (this.CheckShouldNavigateToNextPage())
            {
                this.ShouldShowNextButtonHint = false;
            }
        }
        protected override CollectionViewModel GetProductSelectorViewModel(ProductCollection productCollection)
        {
            return new WebInstallerCollectionViewModel(productCollection);
        }

        protected override NavigationAction GetNextNavigationAction()
        {
            return NavigationAction.Next;
        }

        private void ShowNextButtonHintAsync()
        {
            // The action runs on a thread-pool thread, so the property change it raises and the
            // timer it starts do not come from the UI thread.
            Action showNextButtonHint = () =>
            {
                // If the hint is already showing, the call returns without a new timer, so
                // repeated clicks do not extend it. A click at 0 s and another at 1 s still hide
                // the hint at about 3.5 s.
                if (this.ShouldShowNextButtonHint)
                {
                    return;
                }

                this.ShouldShowNextButtonHint = true;

                Timer buttonHintTimer = new Timer();
                buttonHintTimer.Interval = 3500;
                buttonHintTimer.Elapsed += (o, a) =>
                {
                    // Elapsed fires on a thread-pool thread. Stopping the timer first keeps its
                    // default repeating mode from hiding the hint again every 3.5 s.
                    buttonHintTimer.Stop();
                    this.ShouldShowNextButtonHint = false;
                };

                buttonHintTimer.Start();
            };

            showNextButtonHint.BeginInvoke(null, null);
        }

        private void InitializeControlPanelViewModel()
        {
            if (this.controlPanelInstallAction != null)
            {
                this.ControlPanelViewModel = new ControlPanelProductViewModel(this.controlPanelInstallAction.Product);
                this.UtilityProducts.Add(this.ControlPanelViewModel);

                this.UpdateControlPanelViewModel();

                // From here on, every change of the product selection re-syncs the control panel
                // item.
                this.ProductsSelector.SelectedProductsChanged += (s, e) =>
                {
                    this.UpdateControlPanelViewModel();
                };
            }
        }

        private void UpdateControlPanelViewModel()
        {
            bool shouldSelectControlPanel = this.ProductsSelector.GetNotBlockedSelectedProducts().Any();
            bool isControlPanelChecked = !this.ControlPanelViewModel.IsReadOnly;

            // The item counts as checked when it is not read-only, and the state is invalid when
            // that flag and the selection differ. Selecting a first non-blocked product while the
            // item is read-only gives true and false, so UpdateState(true) runs. Clearing all
            // products while it is not read-only gives false and true, so UpdateState(false) runs.
            bool isSelectionInvalid = ((isControlPanelChecked && !shouldSelectControlPanel) || (!isControlPanelChecked && shouldSelectControlPanel));
            if (isSelectionInvalid)
            {
                this.ControlPanelViewModel.UpdateState(shouldSelectControlPanel);
            }
        }
    }
}
