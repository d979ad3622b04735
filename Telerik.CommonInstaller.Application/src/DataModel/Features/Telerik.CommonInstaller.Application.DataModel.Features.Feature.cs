/*
 * Models one installer feature as a node in a tree, holding its selection state and built
 * recursively from a FeatureInfo description. Every feature starts selected. The constructor then
 * deselects it when its required detection condition is not installed, or when preselection is
 * explicitly false and the feature itself is not installed. Setting IsSelected raises
 * SelectionChanged. ReevaluateSelection instead writes the backing field through the attached
 * condition, so re-evaluation raises no further events. The installation state is queried through
 * the detector on every read.
 */
using System.Collections.Generic;
using System.Linq;
using Telerik.CommonInstaller.Application.DataModel.Features.FeatureConditions;
using Telerik.CommonInstaller.DataModels.Detection;
using Telerik.CommonInstaller.DataModels.Installation.Features;

namespace Telerik.CommonInstaller.Application.DataModel.Features
{
    /// <summary>
    /// Class represending a specified feature, holding its state at a certain moment.
    /// </summary>
    public class Feature
    {
        /// <summary>
        /// Supplies a default InstallationStateDetector when the caller does not inject one.
        /// </summary>
        public Feature(FeatureInfo featureInfo, System.Guid productCode, Feature parent = null) :
            this(featureInfo, productCode, new InstallationStateDetector(), parent)
        {
        }

        public Feature(FeatureInfo featureInfo, System.Guid productCode, IInstallationStateDetector installationStateDetector, Feature parent = null)
        {
            this.installationStateDetector = installationStateDetector;
            this.Id = featureInfo.Id;
            this.GlobalFeatureId = featureInfo.GlobalFeatureId;
            this.IsOptional = featureInfo.IsOptional;
            this.Parent = parent;
            // Children are built recursively with this feature as their parent through the shorter
            // constructor, so each child gets its own default detector rather than the one
            // injected here. A null FeatureInfos gives an empty array, so Features is never null.
            this.Features = featureInfo.FeatureInfos?.Select(f => new Feature(f, productCode, this)).ToArray() ?? new Feature[0];
            this.productCode = productCode;

            // The condition is optional; when it is null, ReevaluateSelection leaves the selection
            // untouched.
            this.featureCondition = featureInfo.Condition != null ?
                                        featureInfo.Condition.ConvertToFeatureCondition() :
                                    null;

            this.RequiredCondition = featureInfo.RequiredCondition;
            // No handler can be attached while the constructor runs, so the SelectionChanged
            // raised by this assignment reaches no one.
            if (this.RequiredCondition != null && this.installationStateDetector.GetInstallationState(this.RequiredCondition) != Detection.InstallationState.Installed)
            {
                this.IsSelected = false;
            }

            this.PreselectCondition = featureInfo.PreselectCondition;
            this.ShouldPreselect = featureInfo.ShouldPreselect;
            // IsInstalled reads productCode, which is assigned above. Only an explicit false
            // deselects here, and only for a feature that is not installed: ShouldPreselect false
            // with the feature installed leaves it selected, and a null ShouldPreselect skips this
            // check.
            if (this.ShouldPreselect == false && this.IsInstalled == false)
            {
                this.IsSelected = false;
            }
        }

        public event System.EventHandler SelectionChanged;

        public string Id { get; private set; }

        public string GlobalFeatureId { get; private set; }

        public bool IsOptional { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="Feature"/> is selected.
        /// </summary>
        /// <value>
        ///   <c>true</c> if selected; otherwise, <c>false</c>.
        /// </value>
        public bool IsSelected
        {
            get
            {
                return this.isSelected;
            }

            set
            {
                this.isSelected = value;
                // The event fires on every assignment, even when the value does not change.
                this.RaiseSelectionChanged();
            }
        }

        /// <summary>
        /// Not cached: each read builds new detection info and queries the detector again.
        /// </summary>
        public bool IsInstalled => this.installationStateDetector.GetInstallationState(
            new FeatureDetectionInfo(this.productCode, Id)) == Detection.InstallationState.Installed;

        public Feature Parent { get; private set; }

        public IEnumerable<Feature> Features { get; private set; }

        public DetectionInfoBase RequiredCondition { get; private set; }

        internal FeatureDetectionInfo DetectionInfo
        {
            get
            {
                return new FeatureDetectionInfo(this.productCode, this.Id);
            }
        }

        private DetectionInfoBase PreselectCondition { get; set; }

        private bool? ShouldPreselect { get; set; }

        public void ReevaluateSelection()
        {
            if (this.featureCondition == null)
            {
                return;
            }
            // Assigns the field, not the property, so no SelectionChanged is raised; FeatureSet
            // calls this for every feature from its own SelectionChanged handler, which would
            // otherwise be re-entered.
            this.isSelected = this.featureCondition.ReevaluateSelection(this);
        }

        internal bool CheckShouldPreselect()
        {
            if (this.ShouldPreselect != null)
            {
                return this.ShouldPreselect.Value;
            }
            // An explicit ShouldPreselect wins; otherwise the result is true when there is no
            // PreselectCondition or when that condition is detected as installed.
            return this.PreselectCondition == null || this.installationStateDetector.GetInstallationState(this.PreselectCondition) == Detection.InstallationState.Installed;
        }

        private void RaiseSelectionChanged()
        {
            if (this.SelectionChanged != null)
            {
                this.SelectionChanged(this, System.EventArgs.Empty);
            }
        }

        private readonly IFeatureCondition featureCondition;

        private readonly System.Guid productCode;

        private readonly IInstallationStateDetector installationStateDetector;

        /// <summary>
        /// Starts true, so a feature stays selected unless a constructor check clears it.
        /// </summary>
        private bool isSelected = true;
    }
}
