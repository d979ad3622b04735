/*
 * Shows one product of an install action as a preview row with selectable features and a
 * full-or-partial selection indicator. The constructor builds the feature view models first,
 * because the indicator, the cursor and HasFeatures all read VisibleFeatures. Each feature's
 * SelectionChanged event goes to OnFeatureSelectionChanged, which recomputes the indicator and
 * then lets the base class raise its own FeatureSelectionChanged. Version, group, license and
 * parallel-install data are read through to the action's product on every access.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Telerik.CommonInstaller.Application.Actions;
using Telerik.CommonInstaller.Application.DataModel;
using Telerik.CommonInstaller.Application.Helpers;
using Telerik.CommonInstaller.InstallerUIBase.Helpers;

namespace Telerik.CommonInstaller.InstallerUIBase.ViewModels
{
    public class ProductPreviewItemViewModel : ProductPreviewViewModelBase
    {
        private StateIndicator stateIndicator;

        public ProductPreviewItemViewModel(InstallActionBase action, IGlobalFeaturesRetriever globalFeaturesRetriever)
            : base(action)
        {
            this.InitializeFeatures(globalFeaturesRetriever);

            this.StateIndicator = this.GetStateIndicator();
            // A product whose only feature is the desktop-shortcuts one has no visible features,
            // so it gets the Arrow cursor.
            this.Cursor = this.HasFeatures ? Cursors.Hand : Cursors.Arrow;

            // License returns an empty string when ShouldHideLicense is set, so a hidden license
            // makes this flag false even when a version is present.
            this.HasVersionAndLicenseInfo = !string.IsNullOrEmpty(this.Version) && !string.IsNullOrEmpty(this.License);
        }

        public StateIndicator StateIndicator
        {
            get
            {
                return this.stateIndicator;
            }

            set
            {
                if (this.stateIndicator == value)
                {
                    return;
                }

                this.stateIndicator = value;
                this.RaisePropertyChanged("StateIndicator");
            }
        }

        public ProductVersion Product
        {
            get { return this.Action.Product; }
        }

        public string Version
        {
            get { return this.Product.Version; }
        }

        public string Group
        {
            get { return this.Product.Group; }
        }

        public override bool HasFeatures
        {
            // Count() runs the deferred VisibleFeatures filter again on every read.
            get { return this.VisibleFeatures.Count() > 0; }
        }

        public string License
        {
            get
            {
                if (this.Product.ShouldHideLicense)
                {
                    return string.Empty;
                }

                return this.Product.LicenseType.ToString();
            }
        }

        public bool CanInstallParallelVersions
        {
            get { return this.Product.CanInstallParallelVersions; }
        }

        public IEnumerable<FeatureViewModel> AllFeatures { get; private set; }

        public IEnumerable<FeatureViewModel> VisibleFeatures { get; private set; }

        public Cursor Cursor { get; private set; }

        public bool ExpressSettingsEnforced { get; private set; }

        public bool HasVersionAndLicenseInfo { get; set; }

        protected override void OnFeatureSelectionChanged(object sender, System.EventArgs args)
        {
            // The indicator is refreshed before the base raises FeatureSelectionChanged, so
            // listeners of that event see the new value.
            this.StateIndicator = this.GetStateIndicator();

            base.OnFeatureSelectionChanged(sender, args);
        }

        private void InitializeFeatures(IGlobalFeaturesRetriever globalFeaturesRetriever)
        {
            // Only install, update and modify actions get features. Any other action gets empty
            // arrays, so HasFeatures is false and GetStateIndicator returns Full, because All over
            // an empty sequence is true.
            if (!(this.Action is InstallAction || this.Action is UpdateAction || this.Action is ModifyAction))
            {
                this.AllFeatures = new FeatureViewModel[0];
                this.VisibleFeatures = new FeatureViewModel[0];
                return;
            }

            var allFeatures = new List<FeatureViewModel>();
            foreach (var feature in this.Product.VisibleFeatureSet.VisibleFeatures)
            {
                var featureViewModel = new FeatureViewModel(feature);
                // Every feature is subscribed, including the one later filtered out of
                // VisibleFeatures. A change to that hidden feature still recomputes the indicator.
                featureViewModel.SelectionChanged += this.OnFeatureSelectionChanged;
                allFeatures.Add(featureViewModel);
            }

            // The features are sorted by Order once and stored as an array, so AllFeatures keeps a
            // fixed order.
            this.AllFeatures = allFeatures.OrderBy(f => f.Order).ToArray();
            // This stays a deferred query over AllFeatures. The retriever is captured and is read
            // each time the query is enumerated, and each feature whose GlobalFeatureId matches
            // the desktop-shortcuts id is dropped.
            this.VisibleFeatures = this.AllFeatures.Where(f => !f.GlobalFeatureId.Equals(globalFeaturesRetriever.DesktopShortcutsGlobalFeature.Id, StringComparison.InvariantCulture));
            this.ExpressSettingsEnforced = this.Product.VisibleFeatureSet.ExpressSettingsEnforced;
        }

        private StateIndicator GetStateIndicator()
        {
            // Features with installation-blocking issues are ignored. For example, with three
            // visible features where one is blocked and unselected and the other two are selected,
            // the result is Full.
            var areAllFeaturesSelected = this.VisibleFeatures.Where(f => !f.HasInstallationBlockingIssues).All(f => f.IsSelected);

            if (areAllFeaturesSelected)
            {
                return Helpers.StateIndicator.Full;
            }

            return Helpers.StateIndicator.Partial;
        }
    }
}
