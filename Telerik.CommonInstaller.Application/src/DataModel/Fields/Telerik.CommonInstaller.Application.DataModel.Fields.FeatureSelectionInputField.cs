/*
 * Turns a product's feature tree into MSI feature arguments. The constructor rejects field info
 * that holds no features and builds a FeatureSet. The three flags and GetArguments then compare
 * each feature's selection with its detected installation state across the flattened tree.
 * Features that are selected but not installed are to be added; installed features that are
 * deselected are to be removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.CommonInstaller.Application.DataModel.Features;
using Telerik.CommonInstaller.DataModels.Installation;
using Telerik.CommonInstaller.DataModels.Installation.Features;
using Telerik.CommonInstaller.Installation.Helpers;

namespace Telerik.CommonInstaller.Application.DataModel.Fields
{
    /// <summary>
    /// A class representing a GUI input field for control selection in the installation process.
    /// Built from the provided feature set.
    /// </summary>
    public class FeatureSetField : Field, IFeatureSetField, IInstallationArbiter
    {
        public FeatureSetField(FeatureSetFieldInfo fieldInfo, Guid productCode)
            : base(fieldInfo)
        {
            // A null set, a null list and an empty list all throw, so FeatureSet always holds at
            // least one feature.
            if (fieldInfo.FeatureSetInfo == null ||
                fieldInfo.FeatureSetInfo.FeatureInfos == null ||
                fieldInfo.FeatureSetInfo.FeatureInfos.Count() == 0)
            {
                throw new ArgumentNullException("No features are represented by the given field info.");
            }

            this.fieldInfo = fieldInfo;
            this.productCode = productCode;

            this.FeatureSet = Features.FeatureSet.Create(this.fieldInfo.FeatureSetInfo, this.productCode);
        }

        /// <summary>
        /// Gets the feature set.
        /// </summary>
        /// <value>
        /// The feature set.
        /// </value>
        public FeatureSet FeatureSet { get; private set; }

        /// <summary>
        /// Gets a value indicating whether features should be installed.
        /// </summary>
        /// <value>
        ///   <c>true</c> if features should be installed; otherwise, <c>false</c>.
        /// </value>
        public bool ShouldInstall
        {
            get
            {
                // True when at least one feature is selected but not yet installed.
                return this.FeatureSet.FeaturesAsFlatList.Any(f => f.IsSelected && f.IsInstalled == false);
            }
        }

        public bool ShouldModify
        {
            get
            {
                // True when there is anything to add or anything to remove. For example, a single
                // installed feature that the user deselects gives true through the second clause.
                return this.FeatureSet.FeaturesAsFlatList.Any(f => f.IsSelected && f.IsInstalled == false) ||
                       this.FeatureSet.FeaturesAsFlatList.Any(f => f.IsSelected == false && f.IsInstalled);
            }
        }

        public bool ShouldRemove
        {
            get
            {
                // True only when something is installed and no feature at all is selected. One
                // selected feature anywhere in the tree makes this false, even if other installed
                // features are deselected.
                return this.FeatureSet.FeaturesAsFlatList.Any(f => f.IsInstalled) &&
                       this.FeatureSet.FeaturesAsFlatList.All(f => f.IsSelected == false);
            }
        }

        /// <summary>
        /// Gets the arguments.
        /// </summary>
        /// <returns>The value that needs to be passed to the participating MSI.</returns>
        public override string GetArguments()
        {
            IList<string> featuresToAdd = this.GetFeaturesToAdd();
            IList<string> featuresToRemove = this.GetFeaturesToRemove();

            // An empty string means the selection matches what is installed, so no feature
            // arguments are passed.
            if (featuresToAdd.Count == 0 && featuresToRemove.Count == 0)
            {
                return string.Empty;
            }

            MsiArgumentsBuilder builder = new MsiArgumentsBuilder();

            builder.FeaturesToInstall.AddRange(featuresToAdd);
            builder.FeaturesToRemove.AddRange(featuresToRemove);

            return builder.BuildArgumentsString();
        }

        private IList<string> GetFeaturesToRemove()
        {
            // Each IsInstalled call queries the detector again, so the detector is queried once
            // per deselected feature on every call.
            return this.FeatureSet.FeaturesAsFlatList
                .Where(f => f.IsSelected == false && f.IsInstalled)
                .Select(f => f.Id)
                .ToArray();
        }

        private IList<string> GetFeaturesToAdd()
        {
            return this.FeatureSet.FeaturesAsFlatList
                .Where(f => f.IsSelected && f.IsInstalled == false)
                .Select(f => f.Id)
                .ToArray();
        }

        private readonly FeatureSetFieldInfo fieldInfo;

        private readonly Guid productCode;
    }
}
