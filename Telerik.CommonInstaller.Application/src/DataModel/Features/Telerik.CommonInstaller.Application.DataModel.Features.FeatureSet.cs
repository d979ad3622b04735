/*
 * Holds a field's top-level features together with a cached flat list of the whole feature tree in
 * depth-first pre-order. On construction it subscribes to SelectionChanged on every feature in
 * that list. Any selection change then makes each feature re-evaluate its own condition. Because
 * re-evaluation writes the backing field, it raises no further events and cannot loop back into
 * the handler.
 */
using System.Collections.Generic;
using System.Linq;
using Telerik.CommonInstaller.DataModels.Installation.Features;

namespace Telerik.CommonInstaller.Application.DataModel.Features
{
    public class FeatureSet
    {
        private FeatureSet(IEnumerable<Feature> features)
        {
            this.Features = features;
            this.Subscribre();
        }

        public IEnumerable<Feature> Features { get; private set; }

        public IEnumerable<Feature> FeaturesAsFlatList
        {
            get
            {
                // Built once on first access and then reused.
                if (featuresAsFlatList == null)
                {
                    this.featuresAsFlatList = this.CreateFlatList(this.Features);
                }
                return this.featuresAsFlatList;
            }
        }

        public static FeatureSet Create(FeatureSetInfo featureSetInfo, System.Guid productCode)
        {
            var features = featureSetInfo.FeatureInfos.Select(f => new Feature(f, productCode));
            // ToArray materialises the features once; a deferred Select would create fresh Feature
            // objects on every enumeration, and the subscriptions would then be attached to
            // objects other than those later read.
            return new FeatureSet(features.ToArray());
        }

        private List<Feature> CreateFlatList(IEnumerable<Feature> features)
        {
            List<Feature> featuresList = new List<Feature>();

            foreach (Feature feature in features)
            {
                featuresList.Add(feature);

                if (feature.Features != null)
                {
                    featuresList.AddRange(this.CreateFlatList(feature.Features));
                }
            }

            // Distinct keeps the first occurrence of each feature, comparing by the Equals that
            // Feature inherits.
            return featuresList.Distinct().ToList();
        }

        private void HandleFeatureSelectionChanged(object sender, System.EventArgs args)
        {
            // Pre-order puts parents before their children, so a child with a parent condition
            // reads its parent's already re-evaluated state.
            foreach (Feature feature in this.FeaturesAsFlatList)
            {
                feature.ReevaluateSelection();
            }
        }

        private void Subscribre()
        {
            foreach (Feature feature in this.FeaturesAsFlatList)
            {
                feature.SelectionChanged += this.HandleFeatureSelectionChanged;
            }
        }

        private void Unsubscribe()
        {
            foreach (Feature feature in this.FeaturesAsFlatList)
            {
                feature.SelectionChanged -= this.HandleFeatureSelectionChanged;
            }
        }

        private IEnumerable<Feature> featuresAsFlatList;
    }
}
