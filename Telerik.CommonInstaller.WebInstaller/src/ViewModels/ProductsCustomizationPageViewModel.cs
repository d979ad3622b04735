/*
 * Shows the selected products of a wizard page in two columns. The product actions and
 * neighbouring steps go to the base preview model, and the view model keeps a label for the next
 * step. When the count is odd, the left column gets the larger half, and moving forward is always
 * allowed.
 */
namespace Telerik.CommonInstaller.WebInstaller.ViewModels
{
    using System.Collections.Generic;
    using System.Linq;

    using Telerik.CommonInstaller.Application.Actions;
    using Telerik.CommonInstaller.InstallerUIBase.Navigation;
    using Telerik.CommonInstaller.InstallerUIBase.ViewModels;

    internal class ProductsCustomizationPageViewModel : DevToolsInstallersProductsPreviewPageViewModel
    {
        public ProductsCustomizationPageViewModel(
            IList<InstallActionBase> productActions,
            NavigationEventArgsBase previousStep,
            NavigationEventArgsBase nextStep,
            string nextStepLabel)
            : base(productActions, previousStep, nextStep)
        {
            this.NextStepLabel = nextStepLabel;
        }

        public string NextStepLabel { get; private set; }

        public IList<ProductPreviewViewModelItem> LeftColumnSelectedProducts
        {
            get
            {
                // The split rounds up: with 5 selected products, (5 + 1) / 2 = 3 go left. With 0
                // products, both columns are empty.
                return this.SelectedProducts.Take((this.SelectedProducts.Count + 1) / 2).ToList();
            }
        }

        public IList<ProductPreviewViewModelItem> RightColumnSelectedProducts
        {
            get
            {
                // This skips the same count the left column takes, so with 5 products the right
                // column gets the last 2. Each read builds a new list.
                return this.SelectedProducts.Skip((this.SelectedProducts.Count + 1) / 2).ToList();
            }
        }

        protected override bool CheckShouldNavigateToNextPage()
        {
            return true;
        }
    }
}
