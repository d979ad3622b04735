using System.Collections.Generic;

namespace Telerik.CommonInstaller.Application.DataModel.Features
{
    /// <summary>
    /// Class represending a group of features with identical GlobalFeatureId and note: public because of binding.
    /// </summary>
    public class VisibleFeature
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="VisibleFeature"/> class.
        /// </summary>
        /// <param name="features">The features collection.</param>
        /// <param name="globalFeatureId">The global feature identifier.</param>
        /// <param name="displayName">The display name.</param>
        /// <param name="order">The order.</param>
        /// <param name="hasBlockingIssues">if set to <c>true</c> [has blocking issues].</param>
        /// <param name="blockingIssuesInfo">Blocking issue information.</param>
        /// <param name="isSelected">Currently selected.</param>
        /// <param name="isInstalled">Is installed.</param>
        public VisibleFeature(IEnumerable<Feature> features, string globalFeatureId, string displayName, int order, bool hasBlockingIssues, string blockingIssuesInfo, bool isSelected, bool isInstalled)
        {
            // The initial selection is kept as DefaultSelection so that ResetDefaultSelection can
            // restore it.
            this.Features = features;
            this.IsSelected = isSelected;
            this.DefaultSelection = isSelected;
            this.IsInstalled = isInstalled;
            this.GlobalFeatureId = globalFeatureId;
            this.DisplayName = displayName;
            this.Order = order;
            this.HasInstallationBlockingIssues = hasBlockingIssues;
            this.InstallationBlockingIssuesInfo = blockingIssuesInfo;
        }

        public event System.EventHandler SelectionChanged;

        /// <summary>
        /// Gets the features.
        /// </summary>
        /// <value>
        /// The features.
        /// </value>
        public IEnumerable<Feature> Features { get; private set; }

        /// <summary>
        /// Gets the display name.
        /// </summary>
        /// <value>
        /// The display name.
        /// </value>
        public string DisplayName { get; private set; }

        /// <summary>
        /// Gets the order.
        /// </summary>
        /// <value>
        /// The order.
        /// </value>
        public int Order { get; private set; }

        /// <summary>
        /// Gets the global feature id.
        /// </summary>
        /// <value>
        /// The global feature id.
        /// </value>
        public string GlobalFeatureId { get; private set; }

        /// <summary>
        /// Gets the installation blocking issues.
        /// </summary>
        /// <value>
        /// The installation blocking issues.
        /// </value>
        public virtual bool HasInstallationBlockingIssues { get; private set; }

        /// <summary>
        /// Gets the blocking issue information.
        /// </summary>
        /// <value>
        /// The blocking issuesinformation.
        /// </value>
        public string InstallationBlockingIssuesInfo { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is selected.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is selected; otherwise, <c>false</c>.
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
                // Selection is pushed to the underlying features before listeners are notified, so
                // handlers see the updated features.
                this.SetFeaturesSelection(value);
                this.RaiseSelectionChanged();
            }
        }

        public bool DefaultSelection { get; private set; }

        internal virtual bool IsInstalled { get; private set; }

        public void ResetDefaultSelection()
        {
            this.IsSelected = this.DefaultSelection;
        }

        public void ReeavaluateSelection()
        {
            this.SetFeaturesSelection(this.isSelected);
        }

        /// <summary>
        /// A child whose parent has a GlobalFeatureId cannot be selected while that parent is
        /// deselected. Deselecting always applies.
        /// </summary>
        private void SetFeaturesSelection(bool selected)
        {
            foreach (var feature in this.Features)
            {
                // A parent without a GlobalFeatureId is not visible, so its state does not
                // restrict the child.
                bool isChildFeature = feature.Parent != null && !string.IsNullOrEmpty(feature.Parent.GlobalFeatureId);
                if (selected && isChildFeature && !feature.Parent.IsSelected)
                {
                    feature.IsSelected = false;
                }
                else
                {
                    feature.IsSelected = selected;
                }
            }
        }

        private void RaiseSelectionChanged()
        {
            if (this.SelectionChanged != null)
            {
                this.SelectionChanged(this, System.EventArgs.Empty);
            }
        }

        private bool isSelected;
    }
}
