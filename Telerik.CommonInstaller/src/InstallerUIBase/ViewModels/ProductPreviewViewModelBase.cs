/*
 * Holds the state that product preview rows share: the action, the product name, an expand flag
 * with change notification, and a beta marker set once at construction. Derived classes supply
 * HasFeatures and send feature changes into OnFeatureSelectionChanged, which raises this object's
 * FeatureSelectionChanged again with empty args.
 */
using System;
using Telerik.CommonInstaller.Application.Actions;
using Telerik.CommonInstaller.DataModels;

namespace Telerik.CommonInstaller.InstallerUIBase.ViewModels
{
    public abstract class ProductPreviewViewModelBase : ViewModelBase
    {
        private const string NoEditableFeaturesMessage = "No editable features available.";
        private const string ShowHideFeaturesMessage = "Click to show or hide features.";

        private readonly InstallActionBase action;

        private string tooltipMessage;
        private bool isExpanded;

        public ProductPreviewViewModelBase(InstallActionBase action)
        {
            this.action = action;
            // The beta marker is computed once from the product's development stage, so the action
            // and its product must be non-null when the object is constructed.
            this.IsBeta = this.action.Product.DevelopmentStage == DevelopmentStage.Beta;
        }

        public event EventHandler FeatureSelectionChanged;

        public InstallActionBase Action
        {
            get { return this.action; }
        }

        public string Name
        {
            get { return this.action.Product.Name; }
        }

        public abstract bool HasFeatures { get; }

        public string ToolTipMessage
        {
            get
            {
                // The tooltip is chosen on the first read and then cached. A later change in
                // HasFeatures does not switch the text, and a derived class must be ready to
                // answer HasFeatures by the time the tooltip is first read.
                if (this.tooltipMessage == null)
                {
                    this.tooltipMessage = this.HasFeatures ? ShowHideFeaturesMessage : NoEditableFeaturesMessage;
                }

                return this.tooltipMessage;
            }
        }

        public bool IsExpanded
        {
            get
            {
                return this.isExpanded;
            }

            set
            {
                if (this.isExpanded == value)
                {
                    return;
                }

                this.isExpanded = value;
                this.RaisePropertyChanged("IsExpanded");
            }
        }

        public bool IsBeta { get; private set; }

        /// <summary>
        /// Derived classes override this to do their own work first and then call the base method,
        /// so that the event is still raised.
        /// </summary>
        protected virtual void OnFeatureSelectionChanged(object sender, EventArgs args)
        {
            this.RaiseFeatureSelectionChanged();
        }

        private void RaiseFeatureSelectionChanged()
        {
            // The null check means that with no subscribers a feature change raises nothing.
            if (this.FeatureSelectionChanged != null)
            {
                this.FeatureSelectionChanged(this, EventArgs.Empty);
            }
        }
    }
}
