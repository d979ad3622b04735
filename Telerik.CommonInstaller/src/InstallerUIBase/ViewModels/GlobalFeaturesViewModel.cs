/*
 * Groups product feature view models into the global options a page shows: demos, desktop
 * shortcuts, and one entry per Visual Studio integration feature. Each group is matched by global
 * feature id from the retriever, named by its AggregatedDisplayName, and wrapped in a
 * GlobalFeatureViewModel. A group is built only when at least one product feature matches;
 * otherwise its property stays null and its Visible flag is false. Everything is built once, in
 * the constructor.
 */
using System.Collections.Generic;
using System.Linq;
using Telerik.CommonInstaller.Application.Helpers;

namespace Telerik.CommonInstaller.InstallerUIBase.ViewModels
{
    public class GlobalFeaturesViewModel
    {
        private readonly IEnumerable<FeatureViewModel> featuresViewModels;
        private readonly IGlobalFeaturesRetriever globalFeaturesRetriever;
        
        public GlobalFeaturesViewModel(
            IEnumerable<FeatureViewModel> featuresViewModels, 
            IGlobalFeaturesRetriever globalFeaturesRetriever,
            bool selectDesktopShortcuts)
        {
            this.featuresViewModels = featuresViewModels;
            this.globalFeaturesRetriever = globalFeaturesRetriever;

            Initialize(selectDesktopShortcuts);
        }

        public GlobalFeatureViewModel DemosFeatureViewModel { get; private set; }

        public GlobalFeatureViewModel DesktopShortcutsFeatureViewModel { get; private set; }

        public IEnumerable<GlobalFeatureViewModel> VsIntegrationFeatureViewModels { get; private set; }

        public bool DemosFeatureVisible
        {
            get
            {
                return this.DemosFeatureViewModel != null;
            }
        }

        public bool DesktopShortcutsFeatureVisible
        {
            get
            {
                return this.DesktopShortcutsFeatureViewModel != null;
            }
        }

        /// <summary>
        /// True when at least one product feature matched any Visual Studio integration id; the
        /// array may still hold entries for ids with no matches.
        /// </summary>
        public bool VsIntegrationFeatureVisible
        {
            get
            {
                return this.VsIntegrationFeatureViewModels != null;
            }
        }

        private void Initialize(bool selectDesktopShortcuts)
        {
            InitializeDemosFeatureViewModel();
            InitializeDesktopShortcutsFeatureViewModel(selectDesktopShortcuts);
            InitializeVSIntegrationFeaturesViewModels();
        }

        private void InitializeDemosFeatureViewModel()
        {
            // A deferred query: the GlobalFeatureViewModel reruns this filter over
            // featuresViewModels each time it enumerates its features.
            var demosProductFeatures = featuresViewModels.Where(f => f.GlobalFeatureId == globalFeaturesRetriever.DemosGlobalFeature.Id);
            if (demosProductFeatures.Any())
            {
                // Single throws unless GlobalFeatures holds exactly one entry with the demos id.
                var demosDisplayName = globalFeaturesRetriever.GlobalFeatures.Single(f => f.Id == globalFeaturesRetriever.DemosGlobalFeature.Id).AggregatedDisplayName;
                this.DemosFeatureViewModel = new GlobalFeatureViewModel(demosProductFeatures, demosDisplayName);
            }
        }

        private void InitializeDesktopShortcutsFeatureViewModel(bool selectDesktopShortcuts)
        {
            var desktopShortcutsProductFeatures = featuresViewModels.Where(f => f.GlobalFeatureId == globalFeaturesRetriever.DesktopShortcutsGlobalFeature.Id);
            if (desktopShortcutsProductFeatures.Any())
            {
                var desktopShortcutsDisplayName = globalFeaturesRetriever.GlobalFeatures.Single(f => f.Id == globalFeaturesRetriever.DesktopShortcutsGlobalFeature.Id).AggregatedDisplayName;
                // The initializer runs after the constructor's own UpdateSelection, so
                // selectDesktopShortcuts overrides the derived state and is pushed to every
                // desktop shortcut feature.
                this.DesktopShortcutsFeatureViewModel = new GlobalFeatureViewModel(desktopShortcutsProductFeatures, desktopShortcutsDisplayName)
                    {
                        IsSelected = selectDesktopShortcuts
                    };
            }
        }
        
        private void InitializeVSIntegrationFeaturesViewModels()
        {
            // A lazy projection, so the Contains check below enumerates the retriever's list again
            // for each feature it tests.
            var vsIntegrationGlobalFeatureIds = globalFeaturesRetriever.VisualStudioIntegrationGlobalFeatures.Select(x => x.Id);

            var vsIntegrationProductFeatures = this.featuresViewModels.Where(f => vsIntegrationGlobalFeatureIds.Contains(f.GlobalFeatureId));
            if (vsIntegrationProductFeatures.Any())
            {
                var vsIntegrationFeaturesViewModels = new List<GlobalFeatureViewModel>();
                // Creates a view model for every integration id, including ids that no product
                // feature matches; such an entry has no features, Order 0 and IsSelected true.
                foreach (var vsIntegrationGlobalFeatureId in vsIntegrationGlobalFeatureIds)
                {
                    var featureViewModels = vsIntegrationProductFeatures.Where(f => f.GlobalFeatureId == vsIntegrationGlobalFeatureId);
                    // Looks the name up in VisualStudioIntegrationGlobalFeatures, not in
                    // GlobalFeatures; Single throws if the id is absent there or appears more than
                    // once.
                    var vsIntegrationDisplayName = globalFeaturesRetriever.VisualStudioIntegrationGlobalFeatures.Single(f => f.Id == vsIntegrationGlobalFeatureId).AggregatedDisplayName;
                    var featureViewModel = new GlobalFeatureViewModel(featureViewModels, vsIntegrationDisplayName);
                    vsIntegrationFeaturesViewModels.Add(featureViewModel);
                }

                // Sorted by the Order of each group's first feature. Example: for ids A, B and C,
                // where A's first feature has Order 5, C's has Order 2 and B has no features, the
                // result is B (0), C (2), A (5).
                this.VsIntegrationFeatureViewModels = vsIntegrationFeaturesViewModels.OrderBy(v => v.Order).ToArray();
            }
        }
    }
}
