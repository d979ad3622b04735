/*
 * Combines several product features that share one global feature into a single checkbox. Its
 * IsSelected is true only when every product feature is selected, and it is recomputed whenever
 * one of them reports an IsSelected change. Setting it copies the value to all product features,
 * with a flag that keeps their echoed notifications from recomputing it midway. Example: with
 * three features of which two are selected, it shows false; ticking it sets all three, and it
 * stays true.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Telerik.CommonInstaller.InstallerUIBase.ViewModels
{
    public class GlobalFeatureViewModel : ViewModelBase
    {
        /// <summary>
        /// Enumerated again on each use; when it is a deferred query, as in
        /// GlobalFeaturesViewModel, the filter reruns each time.
        /// </summary>
        private readonly IEnumerable<FeatureViewModel> productFeatures;

        private readonly object checkboxLock = new object();
        private bool isSelected;
        /// <summary>
        /// True only while UpdateProductFeatures is writing, so the change handler ignores the
        /// notifications those writes cause.
        /// </summary>
        private bool updateInProgress;
        public GlobalFeatureViewModel(IEnumerable<FeatureViewModel> productFeatures, string displayName)
        {
            this.productFeatures = productFeatures;

            this.DisplayName = displayName; 
            this.Order = productFeatures.FirstOrDefault() != null ? productFeatures.First().Order : 0;  // if feature is installation blocked, no viewmodel is generated, so no order is present
            // All over an empty set is true, so a group with no product features reports blocking
            // issues.
            this.HasInstallationBlockingIssues = productFeatures.All(p => p.HasInstallationBlockingIssues);
            
            Subscribe();
            UpdateSelection();
        }

        public string DisplayName { get; private set; }

        public bool HasInstallationBlockingIssues { get; private set; }

        public int Order { get; private set; }

        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                // Raises IsSelected and pushes the value to every product feature even when it
                // equals the current one.
                lock (checkboxLock)
                {
                    isSelected = value;

                    RaisePropertyChanged("IsSelected");

                    UpdateProductFeatures();
                }
            }
        }

        private void UpdateProductFeatures()
        {
            updateInProgress = true;

            foreach (var productFeature in productFeatures)
            {
                productFeature.IsSelected = IsSelected;
            }

            updateInProgress = false;
        }

        private void Subscribe()
        {
            foreach (var productFeature in productFeatures)
            {
                productFeature.PropertyChanged += HandleProductFeaturePropertyChanged;
            }
        }

        private void HandleProductFeaturePropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // Skips its own writes; without this check, each product feature change inside the
            // loop would reset isSelected from a half-updated set.
            if (args.PropertyName != "IsSelected" || updateInProgress)
            {
                return;
            }

            UpdateSelection();
        }

        private void UpdateSelection()
        {
            // Writes the field directly, so nothing is written back to the product features; All
            // over no features gives true.
            isSelected = productFeatures.All(f => f.IsSelected);
            RaisePropertyChanged("IsSelected");
        }
    }
}
