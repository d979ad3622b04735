namespace Telerik.CommonInstaller.WebInstaller.Controls.ViewModels
{
    using System.Collections.Generic;
    using System.Linq;

    using Telerik.CommonInstaller.Application.Actions;
    using Telerik.CommonInstaller.Application.Helpers;
    using Telerik.CommonInstaller.InstallerUIBase.ViewModels;

    /// <summary>
    /// Products that ended in one finish state, with their names split over up to three display
    /// columns.
    /// </summary>
    public class FinishStateCategoryViewModel : ViewModelBase
    {
        private const int ProductsNamesColumnsCount = 3;
        private const int MinProductsPerColumn = 4;
        private bool isExpanded;

        /// <summary>
        /// Initializes a new instance of the <see cref="FinishStateCategoryViewModel"/> class.
        /// </summary>
        /// <param name="finishState">State of the finish.</param>
        /// <param name="actionSummaries">The action summaries.</param>
        public FinishStateCategoryViewModel(FinishState finishState, IEnumerable<ActionSummary> actionSummaries)
        {
            // Deferred query, so Any, Count and each column split enumerate actionSummaries again;
            // the source must give the same items in the same order every time.
            var categoryProductsNames = from x in actionSummaries
                where x.FinishState == finishState
                select x.Product.Name;

            this.HasProducts = categoryProductsNames.Any();
            this.ProductsCount = categoryProductsNames.Count();
            this.IsExpanded = false;
            // Must run after ProductsCount is set, because the column sizes are worked out from
            // it.
            this.InitProductsNamesColumns(categoryProductsNames);
        }

        public bool HasProducts { get; private set; }

        public int ProductsCount { get; private set; }

        /// <summary>
        /// Gets the products names of the first column.
        /// </summary>
        public IEnumerable<string> FirstColumnProductsNames { get; private set; }

        /// <summary>
        /// Gets the products names of the second column.
        /// </summary>
        public IEnumerable<string> SecondColumnProductsNames { get; private set; }

        /// <summary>
        /// Gets the products names of the third column.
        /// </summary>
        public IEnumerable<string> ThirdColumnProductsNames { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is expanded.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is expanded; otherwise, <c>false</c>.
        /// </value>
        public bool IsExpanded
        {
            get
            {
                return this.isExpanded;
            }

            set
            {
                this.isExpanded = value;
                this.RaisePropertyChanged("IsExpanded");
            }
        }

        private void InitProductsNamesColumns(IEnumerable<string> productsNames)
        {
            var firstColumnCount = FinishStateCategoryViewModel.MinProductsPerColumn;
            var secondColumnCount = FinishStateCategoryViewModel.MinProductsPerColumn;
            var thirdColumnCount = FinishStateCategoryViewModel.MinProductsPerColumn;

            // Up to 12 names fill columns of at most 4 in order, so 7 names give 4, 3 and 0. Above
            // 12, names are spread evenly instead.
            if (this.ProductsCount > FinishStateCategoryViewModel.MinProductsPerColumn * FinishStateCategoryViewModel.ProductsNamesColumnsCount)
            {
                // For 14 names: 14 / 3 = 4 per column, with remainder 2.
                var countPerColumn = this.ProductsCount / FinishStateCategoryViewModel.ProductsNamesColumnsCount;

                firstColumnCount = thirdColumnCount = secondColumnCount = countPerColumn;

                var remainingProducts = this.ProductsCount % FinishStateCategoryViewModel.ProductsNamesColumnsCount;
                // The remainder goes to the leftmost columns, so 14 names split as 5, 5 and 4 and
                // 13 names as 5, 4 and 4.
                if (remainingProducts == 1)
                {
                    firstColumnCount++;
                }
                else if (remainingProducts == 2)
                {
                    firstColumnCount++;
                    secondColumnCount++;
                }
            }

            // ToList fixes each column at construction time so the view does not re-run the query.
            this.FirstColumnProductsNames = productsNames.Take(firstColumnCount).ToList();
            this.SecondColumnProductsNames = productsNames.Skip(firstColumnCount).Take(secondColumnCount).ToList();
            this.ThirdColumnProductsNames = productsNames.Skip(firstColumnCount + secondColumnCount).Take(thirdColumnCount).ToList();
        }
    }
}
