/*
 * Holds the name, group and finish state of one product for a summary page. The parameterless
 * constructor leaves all three unset, so callers must assign them through the public setters.
 */
using Telerik.CommonInstaller.Application.Helpers;
using Telerik.CommonInstaller.InstallerUIBase.Navigation;

namespace Telerik.CommonInstaller.InstallerUIBase.ViewModels
{
    public class ProductSummaryViewModel : NavigationPageViewModel
    {
        public ProductSummaryViewModel()
        { 
        }

        public ProductSummaryViewModel(string productName, string productGroup, FinishState finishState)
        {
            this.ProductName = productName;
            this.ProductGroup = productGroup;
            this.FinishState = finishState;
        }

        public string ProductName { get; set; }

        public string ProductGroup { get; set; }

        public FinishState FinishState { get; set; }
    }
}
