using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Telerik.CommonInstaller.Application.DataModel.Features
{
    /// <summary>
    /// Class that reperesents the visible product features, taking into account features from which the installer is capable.
    /// </summary>
    public class VisibleFeatureSet
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="VisibleFeatureSet"/> class.
        /// </summary>
        /// <param name="visibleFeatures">The visible features.</param>
        public VisibleFeatureSet(IList<VisibleFeature> visibleFeatures, bool expressSettingsEnforced)
        {
            // The list is wrapped read-only, but it is not copied, so changes to the caller's list
            // still show through.
            this.visibleFeatures = new ReadOnlyCollection<VisibleFeature>(visibleFeatures);
            this.expressSettingsApplied = expressSettingsEnforced;
            this.Subscribe();
        }

        /// <summary>
        /// Gets a value indicating whether to force the express settings installation
        /// </summary>
        public bool ExpressSettingsEnforced
        {
            get
            {
                return this.expressSettingsApplied;
            }
        }

        /// <summary>
        /// Gets the features collection.
        /// </summary>
        /// <value>
        /// The features collection.
        /// </value>
        public virtual IList<VisibleFeature> VisibleFeatures
        {
            get
            {
                return this.visibleFeatures;
            }
        }

        private void Subscribe()
        {
            foreach (var feature in this.visibleFeatures)
            {
                feature.SelectionChanged += this.HandleSelectionChanged;
            }
        }

        /// <summary>
        /// Every other visible feature reapplies its selection, so a child can follow a parent that
        /// has just changed. The sender is skipped to avoid redundant work.
        /// </summary>
        private void HandleSelectionChanged(object sender, EventArgs e)
        {
            VisibleFeature changedFeature = sender as VisibleFeature;

            foreach (VisibleFeature feature in this.VisibleFeatures)
            {
                if (feature != changedFeature)
                {
                    feature.ReeavaluateSelection();
                }
            }
        }

        private readonly IList<VisibleFeature> visibleFeatures;

        private readonly bool expressSettingsApplied;
    }
}
