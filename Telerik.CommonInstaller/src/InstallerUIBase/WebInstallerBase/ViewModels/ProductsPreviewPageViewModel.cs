namespace Telerik.CommonInstaller.InstallerUIBase.WebInstallerBase.ViewModels
{
    using System.Collections.Generic;
    using System.Linq;
    using Telerik.CommonInstaller.Application.Actions;
    using Telerik.CommonInstaller.InstallerUIBase.Navigation;
    using Telerik.CommonInstaller.InstallerUIBase.ViewModels;

    /// <summary>
    /// The view model of the products preview page.
    /// </summary>
    public class ProductsPreviewPageViewModel : ProductsPreviewPageViewModelBase
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="ProductsPreviewPageViewModel" /> class.
        /// </summary>
        /// <param name="productActions">
        /// The list of pending product actions.
        /// </param>
        /// <param name="previousStep">
        /// The navigation arguments for navigating back to the previous step.
        /// </param>
        /// <param name="nextStep">
        /// The navigation arguments for navigating to the next step.
        /// </param>
        /// <param name="nextStepLabel">
        /// The label of the next step.
        /// </param>
        /// <param name="additionalInfo">
        /// The additional info.
        /// </param>
        public ProductsPreviewPageViewModel(IList<InstallActionBase> productActions, NavigationEventArgsBase previousStep, NavigationEventArgsBase nextStep, string nextStepLabel, IDictionary<string, string> additionalInfo)
            : base(productActions, previousStep, nextStep, additionalInfo)
        {
            this.NextStepLabel = nextStepLabel;
        }

        /// <summary>
        ///     Gets the label of the next step.
        /// </summary>
        public string NextStepLabel { get; private set; }

        /// <summary>
        /// Checks whether any of the pending install actions is for a product that supports parallel versions installations.
        /// </summary>
        /// <returns>
        /// True if any of the pending install actions is for a product that can be installed in parallel with other versions.
        /// </returns>
        protected override bool GetShouldShowPreviousVersionsInformation()
        {
            // Only plain InstallAction entries count. Other kinds of pending actions never trigger
            // the parallel versions notice.
            return this.ProductActions.Where(x => x is InstallAction).Where(pa => pa.Product.CanInstallParallelVersions).Any();
        }
    }
}
