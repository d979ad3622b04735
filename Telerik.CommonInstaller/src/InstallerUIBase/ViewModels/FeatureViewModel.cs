/*
 * Wraps a VisibleFeature for binding. It reads identity, display data and blocking-issue info from
 * the feature and writes the selection back to it. Changing IsSelected raises the IsSelected
 * property change and then invokes the SelectionChanged delegate; GlobalFeatureViewModel listens
 * to the property change to keep its group checkbox in step.
 */
using System;
using Telerik.CommonInstaller.Application.DataModel.Features;
using Telerik.CommonInstaller.InstallerUIBase.Helpers;

namespace Telerik.CommonInstaller.InstallerUIBase.ViewModels
{
    public class FeatureViewModel : ViewModelBase
    {
        public EventHandler SelectionChanged;

        private readonly VisibleFeature feature;

        public FeatureViewModel(VisibleFeature feature)
        {
            this.feature = feature;
            
            // Computed once here; later changes to the feature's blocking issues do not update the
            // indicator.
            this.StateIndicator = this.HasInstallationBlockingIssues 
                ? StateIndicator.Warning 
                : StateIndicator.Positive;
        }

        public StateIndicator StateIndicator { get; private set; }

        public string GlobalFeatureId
        {
            get { return feature.GlobalFeatureId; }
        }

        public string DisplayName
        {
            get { return feature.DisplayName; }
        }

        public int Order
        {
            get { return feature.Order; }
        }
        
        public bool HasInstallationBlockingIssues
        {
            get { return feature.HasInstallationBlockingIssues; }
        }

        public string InstallationBlockingIssuesInfo
        {
            get { return feature.InstallationBlockingIssuesInfo; }
        }

        public bool IsSelected
        {
            get
            {
                return feature.IsSelected;
            }
            set
            {
                // A value equal to the feature's current selection raises nothing.
                if (feature.IsSelected == value)
                {
                    return;
                }

                this.feature.IsSelected = value;

                this.RaisePropertyChanged("IsSelected");
                this.RaiseSelectionChanged();
            }
        }

        /// <summary>
        /// Raises only the IsSelected property change, never SelectionChanged, even when the
        /// default differs from the previous selection.
        /// </summary>
        public void ResetDefaultSelection()
        {
            this.feature.ResetDefaultSelection();
            this.RaisePropertyChanged("IsSelected");
        }

        private void RaiseSelectionChanged()
        {
            if (this.SelectionChanged != null)
            {
                this.SelectionChanged(this, EventArgs.Empty);
            }
        }
    }
}
