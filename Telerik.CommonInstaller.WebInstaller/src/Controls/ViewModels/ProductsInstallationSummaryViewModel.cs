namespace Telerik.CommonInstaller.WebInstaller.Controls.ViewModels
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Input;

    using Telerik.CommonInstaller.Application.Actions;
    using Telerik.CommonInstaller.Application.Helpers;
    using Telerik.CommonInstaller.InstallerUIBase.Helpers;
    using Telerik.CommonInstaller.InstallerUIBase.ViewModels;

    /// <summary>
    /// Summary page that groups installed, cancelled and failed products and keeps at most one
    /// category expanded.
    /// </summary>
    public class ProductsInstallationSummaryViewModel : ViewModelBase
    {
        private readonly IEnumerable<FinishStateCategoryViewModel> allCategories;
        private FinishStateCategoryViewModel expandedCategoryViewModel;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProductsInstallationSummaryViewModel" /> class.
        /// </summary>
        /// <param name="actionSummaries">The action summaries.</param>
        public ProductsInstallationSummaryViewModel(IEnumerable<ActionSummary> actionSummaries)
        {
            this.InstalledCategoryViewModel = new FinishStateCategoryViewModel(FinishState.Success, actionSummaries);
            this.CancelledCategoryViewModel = new FinishStateCategoryViewModel(FinishState.Cancelled, actionSummaries);
            this.FailedCategoryViewModel = new FinishStateCategoryViewModel(FinishState.Failed, actionSummaries);

            // Order here does not affect the columns; the list is used for the all-categories
            // check and for collapsing the other categories.
            this.allCategories = new List<FinishStateCategoryViewModel>
                {
                    this.InstalledCategoryViewModel,
                    this.CancelledCategoryViewModel,
                    this.FailedCategoryViewModel
                };

            this.HasProductsInAllCategories = this.allCategories.All(c => c.HasProducts);
            // The installed category starts as the expanded one, but its IsExpanded is still false
            // until it is clicked.
            this.ExpandedCategoryViewModel = this.InstalledCategoryViewModel;
            this.OnCategoryClickedCommand = new DelegateCommand(this.OnCategoryClicked);
        }

        public ICommand OnCategoryClickedCommand { get; private set; }

        /// <summary>
        /// Gets or sets the views model of the installed category.
        /// </summary>
        public FinishStateCategoryViewModel InstalledCategoryViewModel { get; private set; }

        /// <summary>
        /// Gets or sets the views model of the cancelled category.
        /// </summary>
        public FinishStateCategoryViewModel CancelledCategoryViewModel { get; private set; }

        /// <summary>
        /// Gets or sets the views model of the failed category.
        /// </summary>
        public FinishStateCategoryViewModel FailedCategoryViewModel { get; private set; }

        /// <summary>
        /// Gets or sets the expanded category view model.
        /// </summary>
        /// <value>
        /// The expanded category view model.
        /// </value>
        public FinishStateCategoryViewModel ExpandedCategoryViewModel
        {
            get
            {
                return this.expandedCategoryViewModel;
            }

            private set
            {
                this.expandedCategoryViewModel = value;
                this.RaisePropertyChanged("ExpandedCategoryViewModel");
            }
        }

        public bool HasProductsInAllCategories { get; private set; }

        /// <summary>
        /// The command parameter must be a FinishStateCategoryViewModel; any other value or null
        /// makes the cast give null and the next line throw.
        /// </summary>
        private void OnCategoryClicked(object categoryObj)
        {
            var targetCategory = categoryObj as FinishStateCategoryViewModel;

            // A second click on the same category collapses it, yet it stays the
            // ExpandedCategoryViewModel.
            targetCategory.IsExpanded = !targetCategory.IsExpanded;
            foreach (var category in this.allCategories)
            {
                if (targetCategory != category)
                {
                    category.IsExpanded = false;
                }
            }

            // Set last so listeners see the final IsExpanded values of all categories.
            this.ExpandedCategoryViewModel = targetCategory;
        }
    }
}
