/*
 * Page view model for the products options step, which adds demos, desktop shortcut and Visual
 * Studio integration customizations to the products preview page. It builds one
 * ProductPreviewViewModel per product action and hands filtered subsets of them to the three
 * customization view models. A feature selection change on any product triggers a new estimation.
 * Before moving on, the base check runs and then the SQL Server settings of selected demos are
 * validated, possibly with a dialog. Initialize rebuilds everything for new product actions while
 * keeping the user's desktop shortcut choice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.CommonInstaller.Application.Actions;
using Telerik.CommonInstaller.Application.Helpers;
using Telerik.CommonInstaller.InstallerUIBase.Navigation;
using Telerik.CommonInstaller.InstallerUIBase.ViewModels;
using System.Windows;

namespace Telerik.CommonInstaller.WebInstaller.ViewModels
{
    public class ProductsOptionsPageViewModel : ProductsPreviewPageViewModelBase
    {
        /// <summary>
        /// Kept so that Initialize can pass the same navigation steps again when the product
        /// actions change.
        /// </summary>
        private readonly NavigationEventArgsBase previousStep;
        private readonly NavigationEventArgsBase nextStep;

        public ProductsOptionsPageViewModel(IList<InstallActionBase> productActions, 
            NavigationEventArgsBase previousStep, NavigationEventArgsBase nextStep,
            string nextStepLabel, string customizationText, IDictionary<string, string> additionalInfo)
            : base(productActions, previousStep, nextStep, additionalInfo)
        {
            this.previousStep = previousStep;
            this.nextStep = nextStep;

            this.NextStepLabel = nextStepLabel;
            this.CustomizationText = customizationText;
            // Desktop shortcuts start enabled on the first build.
            this.InitializeCustomizationViewModels(true);
        }

        public DemosCustomizationViewModel DemosCustomizationViewModel { get; private set; }
        public DesktopShortcutsCustomizationViewModel DesktopShortcutsCustomizationViewModel { get; private set; }
        public VisualStudioIntegrationCustomizationViewModel VisualStudioIntegrationCustomizationViewModel { get; private set; }
        public string NextStepLabel { get; private set; }
        public string CustomizationText { get; private set; }
        /// <summary>
        /// Desktop shortcuts do not count here: with no demos or integration customization to show,
        /// this is false even if shortcut products exist.
        /// </summary>
        public bool ShouldShowCustomizations
        {
            get
            {
                bool shouldShowCustomizations = this.DemosCustomizationViewModel.ShouldShowCustomization ||
                    this.VisualStudioIntegrationCustomizationViewModel.ShouldShowCustomization;

                return shouldShowCustomizations;
            }
        }

        public void Initialize(IList<InstallActionBase> productActions)
        {
            this.Initialize(productActions, previousStep, nextStep);

            // Read before rebuilding, because InitializeCustomizationViewModels replaces this view
            // model with a new one.
            var shouldCreateDesktopShortcuts = this.DesktopShortcutsCustomizationViewModel.ShouldCreateDesktopShortcuts;
            this.InitializeCustomizationViewModels(shouldCreateDesktopShortcuts);
        }

        /// <summary>
        /// Called once per build, so all product view models of one build share a single retriever;
        /// a derived class can override it to supply another.
        /// </summary>
        protected virtual IGlobalFeaturesRetriever CreateGlobalFeaturesRetriever()
        {
            return new GlobalFeaturesRetriever();            
        }

        protected override bool CheckShouldNavigateToNextPage()
        {
            bool shouldNavigateToNextPage = base.CheckShouldNavigateToNextPage();

            // SQL validation runs only after the base check passes, so no SQL dialog appears when
            // the page is already blocked.
            if (shouldNavigateToNextPage)
            {
                shouldNavigateToNextPage = this.ValidateSqlFields();
            }

            return shouldNavigateToNextPage;
        }

        protected override void UpdateFields()
        {
            // Base fields are updated first, then the SQL fields of selected demos.
            base.UpdateFields();

            this.UpdateSqlFields();
        }

        private void InitializeCustomizationViewModels(bool shouldCreateDesktopShortcuts)
        {
            // All three customization view models draw from this one list, so a product with both
            // demos and integration features is the same object in both.
            var productsViewModels = this.InitializeProductsViewModels();

            var productsWithDemos = productsViewModels.Where(x => x.DemosFeatureViewModel != null).ToList();
            this.DemosCustomizationViewModel = new DemosCustomizationViewModel(productsWithDemos, false);

            var productsWithDesktopShortcuts = productsViewModels.Where(x => x.HasDesktopShortcutsFeature).ToList();
            this.DesktopShortcutsCustomizationViewModel = new DesktopShortcutsCustomizationViewModel(productsWithDesktopShortcuts);
            this.DesktopShortcutsCustomizationViewModel.ShouldCreateDesktopShortcuts = shouldCreateDesktopShortcuts;

            var productsWithVSIntegration = productsViewModels.Where(x => x.VisualStudioIntegrationFeaturesViewModels.Count > 0).ToList();
            // The integration section starts collapsed, since isExpanded is false.
            this.VisualStudioIntegrationCustomizationViewModel = new VisualStudioIntegrationCustomizationViewModel(productsWithVSIntegration, false);             
        }

        private IList<ProductPreviewViewModel> InitializeProductsViewModels()
        {
            var globalFeaturesRetriever = this.CreateGlobalFeaturesRetriever();

            IList<ProductPreviewViewModel> productsViewModels = new List<ProductPreviewViewModel>();

            foreach (var productAction in this.ProductActions)
            {
                var productViewModel = new ProductPreviewViewModel(productAction, globalFeaturesRetriever);
                // Each product's feature selection change refreshes the estimate through
                // OnFeatureSelectionChanged.
                productViewModel.FeatureSelectionChanged += this.OnFeatureSelectionChanged;
                productsViewModels.Add(productViewModel);
            }

            return productsViewModels;
        }

        private void OnFeatureSelectionChanged(object sender, EventArgs args)
        {
            this.UpdateEstimation();
        }

        private bool ValidateSqlFields()
        {
            bool isSqlServerConfigurationCorrect = true;
            var errorDescription = new System.Text.StringBuilder();

            // Only demos that are selected and need SQL Server are checked; each error found adds
            // one line of the product name, the word demos and the error text.
            foreach (var productWithDemos in this.DemosCustomizationViewModel.Products)
            {
                if (productWithDemos.DemosFeatureViewModel.IsSelected && productWithDemos.DemosFeatureViewModel.RequiresSqlServer)
                {
                    productWithDemos.DemosFeatureViewModel.SqlServerFieldViewModel.Validate();
                    if (productWithDemos.DemosFeatureViewModel.SqlServerFieldViewModel.ContainsErrors)
                    {
                        // An ignorable error still goes into the message but does not block
                        // navigation by itself.
                        if (!productWithDemos.DemosFeatureViewModel.SqlServerFieldViewModel.IgnoreValidationError)
                        {
                            isSqlServerConfigurationCorrect = false;
                        }

                        var productError = string.Format("{0} demos: {1}", productWithDemos.Name, productWithDemos.DemosFeatureViewModel.SqlServerFieldViewModel.Error);
                        errorDescription.AppendLine(productError);
                    }
                }
            }

            var validationError = errorDescription.ToString();

            // When every error is ignorable the user is asked, and Cancel stays on the page while
            // any other answer continues; for example, a single ignorable error gives a Cancel/Yes
            // dialog.
            if (!string.IsNullOrEmpty(validationError) && isSqlServerConfigurationCorrect)
            {
                var dlgResult = this.ShowSqlErrorDialog(validationError, new List<DialogOption>() { DialogOption.Cancel, DialogOption.Yes });
                if (dlgResult == DialogOption.Cancel)
                {
                    return false;
                }
            }
            else if (!string.IsNullOrEmpty(validationError))
            {
                // At least one blocking error: the errors are shown and navigation stops whatever
                // the answer. Example: one ignorable and one blocking error show both lines and
                // return false.
                this.ShowSqlErrorDialog(validationError);
                return false;
            }

            // Reached with no errors, or with ignorable errors the user chose to accept.
            return true;
        }

        private void UpdateSqlFields()
        {
            // Only selected demos that need SQL Server push their field values, the same set that
            // ValidateSqlFields checks.
            foreach (var productWithDemos in this.DemosCustomizationViewModel.Products)
            {
                if (productWithDemos.DemosFeatureViewModel.IsSelected && productWithDemos.DemosFeatureViewModel.RequiresSqlServer)
                {
                    productWithDemos.DemosFeatureViewModel.SqlServerFieldViewModel.UpdateField();
                }
            }
        }
    }
}
