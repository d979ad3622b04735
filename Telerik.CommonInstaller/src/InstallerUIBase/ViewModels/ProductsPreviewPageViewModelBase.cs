/*
 * Drives the page that previews the chosen product actions before the last step. It decides
 * whether a license agreement checkbox, a previous-versions notice, an install location field and
 * download or install size figures are shown. Construction runs Initialize, which builds the
 * commands, the estimation details model and the location field, and may preselect Demos features.
 * Unity then calls Setup, which supplies the estimation services and computes the disk space
 * figures. CheckShouldNavigateToNextPage gates navigation on an accepted license, a valid folder
 * and enough disk space, and the chosen folder is shared with the rest of the installer through
 * InstallationHelper.Instance.DefaultInstallDir.
 */
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using Unity;
using System.Windows;
using System.Windows.Input;
using Telerik.CommonInstaller.Application;
using Telerik.CommonInstaller.Application.Actions;
using Telerik.CommonInstaller.Application.DataModel.Features;
using Telerik.CommonInstaller.Application.DataModel.Fields;
using Telerik.CommonInstaller.Application.Estimation;
using Telerik.CommonInstaller.Application.Estimation.DiskCost;
using Telerik.CommonInstaller.Application.Helpers;
using Telerik.CommonInstaller.Application.Services;
using Telerik.CommonInstaller.InstallerUIBase.Dialogs.Interfaces;
using Telerik.CommonInstaller.InstallerUIBase.Dialogs.ViewModels;
using Telerik.CommonInstaller.InstallerUIBase.Helpers;
using Telerik.CommonInstaller.InstallerUIBase.Navigation;
using Action = System.Action;

namespace Telerik.CommonInstaller.InstallerUIBase.ViewModels
{
    /// <summary>
    /// Derived pages can override the virtual hooks for the license hint, the default location, the
    /// previous-version notice and estimation, and can call the SQL dialog helpers.
    /// </summary>
    public abstract class ProductsPreviewPageViewModelBase : ConfigurationPageViewModelBase
    {
        private const string InstallLocationPreviewMessage = "Great choice! Check the installation folder before going to the last step.";
        private const string GenericPreviewMessage = "A view of your choice before going to the last step.";
        private const string ParallelVersionsRemoved = "All previous versions installed on the machine will be removed.";
        private const string ParallelVersionsKept = "Previous versions installed on the machine will not be removed.";
        private const string ProductCodesWithPreSelectDemosKey = "ProductCodesWithPreSelectDemos";
        private const string DemosFeatureGlobalId = "Demos";
        /// <summary>
        /// Product codes whose Demos feature is switched on during Initialize; empty when
        /// additionalInfo has no entry for the key.
        /// </summary>
        private readonly IList<string> productCodesWithPreSelectDemos;
        private DelegateCommand gotoNextStepMouseEnter;
        private DelegateCommand openLicenseAgreementCommand;
        private DelegateCommand showEstimationDetailsCommand;
        /// <summary>
        /// True while the hint is on screen; it also keeps a second hint timer from starting.
        /// </summary>
        private bool licenseAgreementHintVisible;
        private bool licenseAgreementAccepted;
        private bool shouldShowLicenseAgreementHint;
        private string previousVersionsInformation;
        private string installDir;
        private double downloadEstimation;
        private double installEstimation;
        private double totalEstimation;

        public ProductsPreviewPageViewModelBase(
            IList<InstallActionBase> productActions,
            NavigationEventArgsBase previousStep,
            NavigationEventArgsBase nextStep,
            IDictionary<string, string> additionalInfo)
            : base(previousStep, nextStep)
        {
            this.PageNumber = 2;
            this.PageName = "ProductsOptionPage";
            // Must run before Initialize, because OverrideLocalDemosDefaultState reads the parsed
            // codes.
            this.productCodesWithPreSelectDemos = this.GetProductCodesWithPreSelectDemos(additionalInfo);

            this.Initialize(productActions, previousStep, nextStep);
        }

        public EstimationDetailsWindowViewModel EstimationDetailsViewModel { get; set; }

        /// <summary>
        /// Called by Unity after the constructor, once the services are resolved. UpdateEstimation
        /// needs these services and the EstimationDetailsViewModel created in Initialize, so the
        /// size figures stay at zero until this runs.
        /// </summary>
        [InjectionMethod]
        public void Setup(IEstimationDetailsDialogService estimationDetailsService, IPackageEstimationRetriever packageEstimationRetriever, IActionDiskSpaceEstimationHelper diskSpaceEstimationHelper)
        {
            this.EstimationDetailsService = estimationDetailsService;
            this.PackageEstimationRetriever = packageEstimationRetriever;
            this.DiskSpaceEstimationHelper = diskSpaceEstimationHelper;
            this.UpdateEstimation();
        }

        /// <summary>
        /// Re-reads state held by InstallationHelper: it rebuilds the previous-versions notice and
        /// overwrites any browsed folder with the current default directory.
        /// </summary>
        public void RefreshSettings()
        {
            this.PreviousVersionsInformation = this.GetPreviousVersionsInformation();
            this.RefreshInstallLocation();
        }

        protected void Initialize(
            IList<InstallActionBase> productActions,
            NavigationEventArgsBase previousStep,
            NavigationEventArgsBase nextStep)
        {
            this.Initialize(previousStep, nextStep);

            this.ProductActions = productActions;
            // A license agreement is needed only when at least one action installs or updates; a
            // list of uninstalls alone hides it.
            this.ShouldShowLicenseAgreement = productActions.Any(x => x is InstallAction || x is UpdateAction);
            this.ShouldShowLicenseAgreementHint = this.GetShouldShowLicenseAgreementHint();
            this.ShouldShowPreviousVersionsInformation = this.GetShouldShowPreviousVersionsInformation();

            // Created here rather than in Setup, because UpdateEstimation, which Setup calls,
            // fills it.
            this.EstimationDetailsViewModel = new EstimationDetailsWindowViewModel();
            this.PreviousVersionsInformation = this.GetPreviousVersionsInformation();

            // The commands must exist before LicenseAgreementAccepted is set below, because its
            // setter calls UpdateCommandStates, which dereferences openLicenseAgreementCommand.
            this.openLicenseAgreementCommand = new DelegateCommand(this.OpenLicenseAgreement);
            this.gotoNextStepMouseEnter = new DelegateCommand(this.GoToNextStepMouseEnter);
            this.showEstimationDetailsCommand = new DelegateCommand(this.ShowEstimationDetails);

            // Always starts unaccepted. The setter also refreshes command states and the hint
            // flag, so ShouldShowLicenseAgreementHint ends true exactly when a license is
            // required.
            this.LicenseAgreementAccepted = false;

            this.InitializeFields(productActions);
            // Demos preselection runs last and changes the feature objects of the products
            // themselves.
            this.OverrideLocalDemosDefaultState(productActions);
        }

        /// <summary>
        /// The hint is due only while a license is required and still unaccepted, so a list of
        /// uninstalls alone never shows it.
        /// </summary>
        protected virtual bool GetShouldShowLicenseAgreementHint()
        {
            return this.ShouldShowLicenseAgreement && !this.LicenseAgreementAccepted;
        }

        protected virtual void SetDefaultInstallLocation(string installLocation)
        {
            InstallationHelper.Instance.DefaultInstallDir = installLocation;
        }

        /// <summary>
        /// True only when some update targets a product that allows parallel versions. Install and
        /// uninstall actions are ignored, even for such products.
        /// </summary>
        protected virtual bool GetShouldShowPreviousVersionsInformation()
        {
            return this.ProductActions
                .Where(x => x is UpdateAction)
                .Any(pa => pa.Product.CanInstallParallelVersions);
        }

        /// <summary>
        /// Asks the helper for the total, download and install sizes (the install call passes
        /// true), then fills the details view model with figures per package. It must not run
        /// before Setup has assigned the helpers.
        /// </summary>
        protected virtual void UpdateEstimation()
        {
            this.TotalEstimation = this.DiskSpaceEstimationHelper.GetTotalDiskSpaceEstimate(this.ProductActions);
            this.DownloadEstimation = this.DiskSpaceEstimationHelper.GetDownloadSpaceEstimate(this.ProductActions);
            this.InstallEstimation = this.DiskSpaceEstimationHelper.GetInstallSpaceEstimate(this.ProductActions, true);

            var packageEstimates = this.PackageEstimationRetriever.GetEstimationsPerPackage(this.ProductActions);
            this.EstimationDetailsViewModel.Populate(packageEstimates);
        }

        /// <summary>
        /// Copies the browsed folder back into the shared default directory through the overridable
        /// SetDefaultInstallLocation. With no location field, the default is left unchanged.
        /// </summary>
        protected override void UpdateFields()
        {
            if (this.InstallLocationFieldViewModel != null)
            {
                this.SetDefaultInstallLocation(this.InstallLocationFieldViewModel.DirectoryBrowserViewModel.BrowsedLocation);
            }
        }

        /// <summary>
        /// The checks run in a fixed order and stop at the first failure. A missing license
        /// acceptance shows the hint, a folder with errors just returns false, and only then is the
        /// disk estimate built and checked, with a dialog describing it when the space is short.
        /// </summary>
        protected override bool CheckShouldNavigateToNextPage()
        {
            if (this.ShouldShowLicenseAgreementHint)
            {
                // The hint is started through MainDispatcher, and the hint method returns at once
                // because its work is queued on another thread.
                this.MainDispatcher.Invoke(() => this.ShowLicenseAgreementHintAsync());
                return false;
            }

            // A folder with validation errors blocks navigation, and no dialog is shown here.
            if (this.InstallLocationFieldViewModel != null && this.InstallLocationFieldViewModel.DirectoryBrowserViewModel.ContainsErrors)
            {
                return false;
            }

            // When a location field exists, the estimate uses the folder on screen, so the path
            // checked is the one the user currently sees.
            DiskCostEstimate diskCostEstimate = this.CreateDiskCostEstimate();
            if (!diskCostEstimate.CheckCost())
            {
                this.MainDispatcher.Invoke(() =>
                    this.DialogService.ShowDialog(
                    "Not Enough Disk Space",
                    DiskCostEstimateFormatter.GetString(diskCostEstimate)));

                return false;
            }

            return true;
        }

        protected override void UpdateCommandStates()
        {
            base.UpdateCommandStates();
            // The license link is disabled while the page is busy or a navigation is pending.
            this.openLicenseAgreementCommand.CanExecute = !this.Busy && !this.NavigationPending;
        }

        protected virtual void OpenLicenseAgreement(object param)
        {
            BrowserService.Instance.TryOpenUrl(TelerikWebsiteLinks.Instance.LicenseAgreementUrl);
        }

        /// <summary>
        /// Blocks until the user picks an option. Invoke runs synchronously, so the captured
        /// selectedOption is assigned before it is returned; Cancel is only its initial value.
        /// </summary>
        protected DialogOption ShowSqlErrorDialog(string error, IList<DialogOption> options)
        {
            DialogOption selectedOption = DialogOption.Cancel;

            this.MainDispatcher.Invoke(() =>
            {
                selectedOption = this.DialogService.ShowDialog(
                    "SQL Server Validation Failed",
                    error,
                    options);
            });

            return selectedOption;
        }

        protected void ShowSqlErrorDialog(string error)
        {
            this.MainDispatcher.Invoke(() =>
            {
                this.DialogService.ShowDialog(
                    "SQL Server Validation Failed",
                    error);
            });
        }

        private void ShowEstimationDetails(object param)
        {
            this.EstimationDetailsService.ShowEstimationDetailsDialog(this.EstimationDetailsViewModel);
        }

        /// <summary>
        /// Shows the hint for 3.5 seconds from a delegate started with BeginInvoke. If the hint is
        /// already visible the call does nothing, so repeated hovers or navigation attempts do not
        /// stack timers.
        /// </summary>
        private void ShowLicenseAgreementHintAsync()
        {
            new Action(() =>
            {
                if (this.LicenseAgreementHintVisible)
                {
                    return;
                }

                this.LicenseAgreementHintVisible = true;

                // System.Timers.Timer raises Elapsed on a thread pool thread, so the hint is
                // hidden from that thread; Stop makes the timer fire only once.
                var timer = new Timer();
                timer.Interval = 3500;
                timer.Elapsed += (o, a) =>
                {
                    timer.Stop();
                    this.LicenseAgreementHintVisible = false;
                };

                timer.Start();

            }).BeginInvoke(null, null);
        }

        /// <summary>
        /// Prefers the path in the location field and falls back to InstallationHelper's default
        /// directory when there is no field.
        /// </summary>
        private DiskCostEstimate CreateDiskCostEstimate()
        {
            string installLocation = InstallationHelper.Instance.DefaultInstallDir;

            if (this.InstallLocationFieldViewModel != null)
            {
                installLocation = this.InstallLocationFieldViewModel.DirectoryBrowserViewModel.BrowsedLocation;
            }

            DiskCostEstimate diskCostEstimate = this.DiskSpaceEstimationHelper.GetDiskCostEstimate(this.ProductActions, installLocation);
            return diskCostEstimate;
        }

        /// <summary>
        /// Hovering over the next-step control shows the hint early, under the same condition as a
        /// blocked navigation.
        /// </summary>
        private void GoToNextStepMouseEnter(object param)
        {
            if (this.ShouldShowLicenseAgreementHint)
            {
                this.ShowLicenseAgreementHintAsync();
            }
        }

        /// <summary>
        /// Accepting clears ShouldShowLicenseAgreementHint, so the next navigation attempt gets
        /// past the license check.
        /// </summary>
        private void OnLicenseAgreementAcceptedChanged()
        {
            this.UpdateCommandStates();
            this.ShouldShowLicenseAgreementHint = this.GetShouldShowLicenseAgreementHint();
        }

        /// <summary>
        /// Picks the notice from the shared KeepPreviousParallelVersions setting; RefreshSettings
        /// calls this again to pick up changes.
        /// </summary>
        private string GetPreviousVersionsInformation()
        {
            if (!InstallationHelper.Instance.KeepPreviousParallelVersions)
            {
                return ParallelVersionsRemoved;
            }

            return ParallelVersionsKept;
        }

        /// <summary>
        /// Any install location field among the actions turns on the folder picker, which starts at
        /// the current default directory. With none, the field view model is null and the generic
        /// message is shown.
        /// </summary>
        private void InitializeFields(IList<InstallActionBase> productActions)
        {
            IEnumerable<InstallLocationField> installLocationFields =
                ProductActionsHelper.GetInstallLocationFields(productActions);

            if (installLocationFields.Count() != 0)
            {
                this.PreviewMessage = InstallLocationPreviewMessage;
                this.InstallLocationFieldViewModel = new InstallLocationFieldViewModel(installLocationFields, InstallationHelper.Instance.DefaultInstallDir);
            }
            else
            {
                this.PreviewMessage = GenericPreviewMessage;
                this.InstallLocationFieldViewModel = null;
            }
        }

        /// <summary>
        /// Only fresh installs are handled. For each one whose product code is listed, the visible
        /// feature with global id Demos, compared case-insensitively, is selected. Features are
        /// never deselected, and a product without that feature is skipped.
        /// </summary>
        private void OverrideLocalDemosDefaultState(IList<InstallActionBase> productActions)
        {
            IEnumerable<InstallActionBase> installActions = productActions.Where(a => a is InstallAction);
            foreach (InstallActionBase installAction in installActions)
            {
                bool preSelectDemos = this.CheckShouldPreSelectDemosFeature(installAction);

                if (preSelectDemos)
                {
                    VisibleFeature demosFeature = installAction.Product.VisibleFeatureSet.VisibleFeatures.FirstOrDefault(
                        x => x.GlobalFeatureId.Equals(DemosFeatureGlobalId, System.StringComparison.InvariantCultureIgnoreCase));

                    if (demosFeature != null)
                    {
                        demosFeature.IsSelected = true;
                    }
                }
            }
        }

        private void RefreshInstallLocation()
        {
            if (this.InstallLocationFieldViewModel != null)
            {
                this.InstallLocationFieldViewModel.DirectoryBrowserViewModel.BrowsedLocation =
                    InstallationHelper.Instance.DefaultInstallDir;
            }
        }

        /// <summary>
        /// Splits the value at semicolons and drops empty parts: for example "A;;b;" gives A and b.
        /// A missing key gives an empty list.
        /// </summary>
        private IList<string> GetProductCodesWithPreSelectDemos(IDictionary<string, string> additionalInfo)
        {
            if (!additionalInfo.ContainsKey(ProductCodesWithPreSelectDemosKey))
            {
                return new string[0];
            }

            string[] productCodes = additionalInfo[ProductCodesWithPreSelectDemosKey].Split(new[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries); 
            return productCodes;
        }

        /// <summary>
        /// Uses a case-insensitive invariant comparison, so a listed code "abc" matches a product
        /// code "ABC".
        /// </summary>
        private bool CheckShouldPreSelectDemosFeature(InstallActionBase action)
        {
            return this.productCodesWithPreSelectDemos.Any(c => string.Equals(c, action.Product.Code, System.StringComparison.InvariantCultureIgnoreCase));
        }

        public ICommand ShowEstimationDetailsCommand
        {
            get { return this.showEstimationDetailsCommand; }
        }

        public InstallLocationFieldViewModel InstallLocationFieldViewModel { get; private set; }

        public string PreviewMessage { get; private set; }

        /// <summary>
        /// The three estimation setters skip equal values, so repeated UpdateEstimation calls raise
        /// PropertyChanged only for figures that changed.
        /// </summary>
        public double DownloadEstimation
        {
            get
            {
                return this.downloadEstimation;
            }
            private set
            {
                if (this.downloadEstimation == value)
                {
                    return;
                }

                this.downloadEstimation = value;
                this.RaisePropertyChanged("DownloadEstimation");
            }
        }

        public double InstallEstimation
        {
            get
            {
                return this.installEstimation;
            }
            private set
            {
                if (this.installEstimation == value)
                {
                    return;
                }

                this.installEstimation = value;
                this.RaisePropertyChanged("InstallEstimation");
            }
        }

        public double TotalEstimation
        {
            get
            {
                return this.totalEstimation;
            }
            private set
            {
                if (this.totalEstimation == value)
                {
                    return;
                }

                this.totalEstimation = value;
                this.RaisePropertyChanged("TotalEstimation");
            }
        }

        /// <summary>
        /// Has no equality check: every assignment, even of the same value, raises PropertyChanged
        /// and recomputes command states and the hint flag.
        /// </summary>
        public bool LicenseAgreementAccepted
        {
            get
            {
                return this.licenseAgreementAccepted;
            }
            set
            {
                this.licenseAgreementAccepted = value;
                this.RaisePropertyChanged("LicenseAgreementAccepted");
                this.OnLicenseAgreementAcceptedChanged();
            }
        }

        public bool ShouldShowLicenseAgreement { get; private set; }

        /// <summary>
        /// Set both from the thread that starts the hint and from the hint timer's thread.
        /// </summary>
        public bool LicenseAgreementHintVisible
        {
            get
            {
                return this.licenseAgreementHintVisible;
            }
            set
            {
                if (this.licenseAgreementHintVisible == value)
                {
                    return;
                }

                this.licenseAgreementHintVisible = value;
                this.RaisePropertyChanged("LicenseAgreementHintVisible");
            }
        }

        public bool ShouldShowLicenseAgreementHint
        {
            get
            {
                return this.shouldShowLicenseAgreementHint;
            }
            set
            {
                if (this.shouldShowLicenseAgreementHint == value)
                {
                    return;
                }

                this.shouldShowLicenseAgreementHint = value;
                this.RaisePropertyChanged("ShouldShowLicenseAgreementHint");
            }
        }

        public bool ShouldShowPreviousVersionsInformation { get; private set; }

        /// <summary>
        /// False when every action is an uninstall or an uninstall-all. Because All is true on an
        /// empty list, an empty action list also hides it.
        /// </summary>
        public bool ShouldShowDownloadEstimation
        {
            get
            {
                return !this.ProductActions.All(x => x is UninstallAction || x is UninstallAllAction);
            }
        }

        /// <summary>
        /// Follows the same rule as ShouldShowDownloadEstimation.
        /// </summary>
        public bool ShouldShowInstallEstimation
        {
            get
            {
                return !this.ProductActions.All(x => x is UninstallAction || x is UninstallAllAction);
            }
        }

        public string InstallDir
        {
            get
            {
                return this.installDir;
            }
            set
            {
                if (this.installDir == value)
                {
                    return;
                }

                this.installDir = value;
                this.RaisePropertyChanged("InstallDir");
            }
        }

        public ICommand GoToNextStepMouseEnterCommand
        {
            get { return this.gotoNextStepMouseEnter; }
        }

        public ICommand OpenLicenseAgreementCommand
        {
            get { return this.openLicenseAgreementCommand; }
        }

        /// <summary>
        /// Follows InstallLocationFieldViewModel, which InitializeFields sets; no change
        /// notification is raised for this value.
        /// </summary>
        public bool ShouldShowInstallLocationField
        {
            get
            {
                return this.InstallLocationFieldViewModel != null;
            }
        }

        /// <summary>
        /// The setter always raises PropertyChanged, even when RefreshSettings assigns the same
        /// text.
        /// </summary>
        public string PreviousVersionsInformation
        {
            get
            {
                return this.previousVersionsInformation;
            }

            private set
            {
                this.previousVersionsInformation = value;
                this.RaisePropertyChanged("PreviousVersionsInformation");
            }
        }

        protected IEstimationDetailsDialogService EstimationDetailsService { get; private set; }

        protected IPackageEstimationRetriever PackageEstimationRetriever { get; set; }

        /// <summary>
        /// The action list passed to Initialize; every license, estimation and visibility decision
        /// reads it.
        /// </summary>
        protected IList<InstallActionBase> ProductActions { get; private set; }

        protected IActionDiskSpaceEstimationHelper DiskSpaceEstimationHelper { get; set; }
    }
}
