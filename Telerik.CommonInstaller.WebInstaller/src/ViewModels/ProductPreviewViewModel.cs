/*
 * Preview of one product from an install action. It locates three kinds of the product's visible
 * features by matching their global feature ids against ids from the global features retriever:
 * desktop shortcuts, demos and Visual Studio integration. The constructor finds all of them once.
 * Demos and Visual Studio integration features get their own view models, whose SelectionChanged
 * events are subscribed to OnFeatureSelectionChanged. The shortcuts feature is kept as is and
 * toggled through ShouldInstallDesktopShortcuts.
 */
namespace Telerik.CommonInstaller.WebInstaller.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Telerik.CommonInstaller.Application.Actions;
    using Telerik.CommonInstaller.Application.DataModel;
    using Telerik.CommonInstaller.Application.DataModel.Features;
    using Telerik.CommonInstaller.Application.Helpers;
    using Telerik.CommonInstaller.InstallerUIBase.ViewModels;

    public class ProductPreviewViewModel : ProductPreviewViewModelBase
    {
        private readonly ProductVersion product;
        private readonly IGlobalFeaturesRetriever globalFeaturesRetriever;

        private VisibleFeature desktopShortcutsFeature;

        public ProductPreviewViewModel(InstallActionBase action, IGlobalFeaturesRetriever globalFeaturesRetriever)
            : base(action)
        {
            this.product = this.Action.Product;
            this.Code = this.product.Code;
            this.globalFeaturesRetriever = globalFeaturesRetriever;

            // This runs last because the feature initializers read both the product field and
            // globalFeaturesRetriever.
            this.InitializeFeatures();
        }

        public string Code { get; private set; }

        public bool HasDesktopShortcutsFeature
        {
            get
            {
                return this.desktopShortcutsFeature != null;
            }
        }

        /// <summary>
        /// Reads false when the product has no shortcuts feature, and writes are then dropped
        /// without effect.
        /// </summary>
        public bool ShouldInstallDesktopShortcuts
        {
            get
            {
                var shouldCreateShortcuts = false;

                if (this.HasDesktopShortcutsFeature)
                {
                    shouldCreateShortcuts = this.desktopShortcutsFeature.IsSelected;
                }

                return shouldCreateShortcuts;
            }

            set
            {
                if (this.HasDesktopShortcutsFeature)
                {
                    this.desktopShortcutsFeature.IsSelected = value;
                }
            }
        }

        public DemosFeatureViewModel DemosFeatureViewModel { get; private set; }

        public IList<FeatureViewModel> VisualStudioIntegrationFeaturesViewModels { get; private set; }

        public override bool HasFeatures
        {
            get
            {
                // Only demos and Visual Studio integration count, so a product with just the
                // shortcuts feature reports no features. The list is created in the constructor
                // even when empty, so Count can always be read here.
                var hasFeatures = this.DemosFeatureViewModel != null || this.VisualStudioIntegrationFeaturesViewModels.Count > 0;
                return hasFeatures;
            }
        }

        private void InitializeFeatures()
        {
            this.InitializeDesktopShortcutsFeature();
            this.InitializeDemosFeatureViewModel();
            this.InitializeVisualStudioIntegrationFeaturesViewModels();
        }

        private void InitializeDemosFeatureViewModel()
        {
            // Takes the first visible feature whose id matches the demos id, ignoring case. With
            // no match, DemosFeatureViewModel stays null and no handler is attached.
            var feature = this.product.VisibleFeatureSet.VisibleFeatures.FirstOrDefault(
                x => x.GlobalFeatureId.Equals(this.globalFeaturesRetriever.DemosGlobalFeature.Id, StringComparison.InvariantCultureIgnoreCase));
            if (feature != null)
            {
                this.DemosFeatureViewModel = new DemosFeatureViewModel(this.product, feature);
                this.DemosFeatureViewModel.SelectionChanged += this.OnFeatureSelectionChanged;
            }
        }

        private void InitializeDesktopShortcutsFeature()
        {
            this.desktopShortcutsFeature = this.product.VisibleFeatureSet.VisibleFeatures.FirstOrDefault(
                x => x.GlobalFeatureId.Equals(this.globalFeaturesRetriever.DesktopShortcutsGlobalFeature.Id, StringComparison.InvariantCultureIgnoreCase));
        }

        private void InitializeVisualStudioIntegrationFeaturesViewModels()
        {
            this.VisualStudioIntegrationFeaturesViewModels = new List<FeatureViewModel>();

            foreach (var feature in this.product.VisibleFeatureSet.VisibleFeatures)
            {
                // Unlike the other two lookups, this compares ids with ==, so the match is ordinal
                // and case-sensitive, and every matching feature is kept. For example, a product
                // with two matching features gets two entries, each with its own handler.
                bool isVisualStudioIntegrationFeature = this.globalFeaturesRetriever.VisualStudioIntegrationGlobalFeatures.Any(x => x.Id == feature.GlobalFeatureId);
                if (isVisualStudioIntegrationFeature)
                {
                    var vm = new FeatureViewModel(feature);
                    vm.SelectionChanged += this.OnFeatureSelectionChanged;
                    this.VisualStudioIntegrationFeaturesViewModels.Add(vm);
                }
            }
        }
    }
}
