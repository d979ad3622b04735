/*
 * Wraps a ProductVersion as a checkable product entry. The constructor derives a StateIndicator
 * from the product's installation state and blocking issues, and from it sets whether the item is
 * read-only, installable and checked by default. ShouldInstall combines the user's check with the
 * product state, and GetProductSelection turns that into a ProductSelection carrying an install,
 * modify, not-install or unable-to-install action. The home page command opens the product's link
 * in the browser.
 */
namespace Telerik.CommonInstaller.WebInstaller.Controls.ViewModels
{
    using System.Collections.Generic;
    using System.Linq;

    using Telerik.CommonInstaller.Application.DataModel;
    using Telerik.CommonInstaller.Application.Helpers;
    using Telerik.CommonInstaller.Application.Services;
    using Telerik.CommonInstaller.DataAccess.Events;
    using Telerik.CommonInstaller.InstallerUIBase.Helpers;

    public class ProductViewModel : CheckableItemViewModel
    {
        /// <summary>
        /// Built only by the constructor that takes a product.
        /// </summary>
        private readonly DelegateCommand openHomePageLink;       

        private bool allowInstall;

        private string homePageLink;

        /// <summary>
        /// Leaves Product, the state and the command at their defaults, and Visible stays false.
        /// </summary>
        public ProductViewModel()
        {
        }

        public ProductViewModel(ProductVersion product)
        {
            Product = product;
            Name = product.Name;
            Description = product.Description;
            homePageLink = product.HomePageLink;
            DisplayOrder = product.DisplayOrder;
            // Computed first because read-only, install and checked states below all derive from
            // it.
            StateIndicator = GetInstallationState(product);
            // Read-only and AllowInstall are exact opposites: None or Blocked makes the item
            // read-only and not installable.
            IsReadOnly = StateIndicator == StateIndicator.None || StateIndicator == StateIndicator.Blocked;
            AllowInstall = StateIndicator != StateIndicator.None && StateIndicator != StateIndicator.Blocked;
            // Examples: None is checked whatever the default; Full is checked only if
            // IsCheckedByDefault is set; Partial and Blocked are never checked at start.
            IsChecked = (StateIndicator == StateIndicator.None || product.IsCheckedByDefault) && StateIndicator != StateIndicator.Partial && StateIndicator != StateIndicator.Blocked;

            if (!string.IsNullOrEmpty(product.Group))
            {
                // ToUpper uses the current culture; a null or empty group leaves ProductGroup
                // null.
                ProductGroup = product.Group.ToUpper();
            }

            this.Visible = true;

            this.openHomePageLink = new DelegateCommand(this.OpenHomePageLink);
        }

        public ProductVersion Product { get; private set; }

        public int DisplayOrder { get; private set; }

        public StateIndicator StateIndicator { get; private set; }

        public bool Visible { get; private set; }

        public bool AllowInstall
        {
            get
            {
                return this.allowInstall;
            }

            set
            {
                if (this.allowInstall == value)
                {
                    return;
                }

                this.allowInstall = value;

                RaisePropertyChanged("AllowInstall");
            }
        }

        /// <summary>
        /// Recomputed on every read through the virtual check, so subclasses can change what counts
        /// as blocking.
        /// </summary>
        public bool HasInstallationBlockingIssues
        {
            get
            {
                bool hasInstallationBlockingIssues = CheckHasInstallationBlockingIssues();

                return hasInstallationBlockingIssues;
            }
        }

        /// <summary>
        /// Example: checked, no blocking issues, partially installed and no newer version installed
        /// gives true; any fully installed product gives false.
        /// </summary>
        public bool ShouldInstall
        {
            get
            {
                bool shouldInstall = this.IsChecked &&
                                     !this.HasInstallationBlockingIssues && 
                                     Product.ProductInstallationState != ProductInstallationState.FullyInstalled && 
                                     !this.Product.IsNewerInstalled && 
                                     !(Product.IsIdenticalInstalled && Product.ProductInstallationState == ProductInstallationState.NotInstalled);

                return shouldInstall;
            }
        }

        /// <summary>
        /// Built fresh on each read from the product's current blocking issues.
        /// </summary>
        public string InstallationBlockingIssuesInfo
        {
            get
            {
                return GenerateBlockingIssuesInfo();
            }
        }

        public string ProductGroup
        {
            get;
            set;
        }

        public bool HasHomePageLink
        {
            get
            {
                bool hasHomePageLink = !string.IsNullOrEmpty(homePageLink);

                return hasHomePageLink;
            }
        }

        public System.Windows.Input.ICommand OpenHomePageLinkCommand
        {
            get
            {
                return this.openHomePageLink;
            }
        }

        /// <summary>
        /// UnableToInstall wins over every other status; items that should not install stay
        /// NotInstall.
        /// </summary>
        public ProductSelection GetProductSelection()
        {
            ProductStatusAction productStatusAction = ProductStatusAction.NotInstall;

            if (this.HasInstallationBlockingIssues)
            {
                productStatusAction = ProductStatusAction.UnableToInstall;
            }
            else if (!ShouldInstall)
            {
                productStatusAction = ProductStatusAction.NotInstall;
            }
            else
            {
                if (ShouldInstall)
                {
                    // A partial install is completed as a modification; every other installable
                    // state is a fresh install.
                    if (StateIndicator == StateIndicator.Partial)
                    {
                        productStatusAction = ProductStatusAction.Modify;
                    }
                    else
                    {
                        productStatusAction = ProductStatusAction.Install;
                    }    
                }
            }
            
            // The chosen action travels with the product's ids, code, default check and selection
            // type into the selection used by the web installer.
            ProductSelection selection = 
                ProductSelectionFactory.CreateForWebInstaller(Product.Id, 
                                                              Product.Code, 
                                                              Product.ReleaseId, 
                                                              Product.IsCheckedByDefault,
                                                              Product.SelectionType,
                                                              productStatusAction);

            return selection;
        }

        protected virtual bool CheckHasInstallationBlockingIssues()
        {
            return Product.HasInstallationBlockingIssues;
        }

        protected virtual string GenerateBlockingIssuesInfo()
        {
            IEnumerable<string> messages = Product.GetInstallationBlockingIssues();
            // Aggregate without a seed throws on an empty sequence, so that case returns an empty
            // string; messages "A" and "B" give "A B".
            if (messages.Count() == 0)
            {
                return string.Empty;
            }

            return messages.Aggregate((a, b) => a + " " + b);
        }

        /// <summary>
        /// Order matters: a full state wins over blocking issues, and blocking issues win over a
        /// partial install.
        /// </summary>
        private StateIndicator GetInstallationState(ProductVersion product)
        {
            // && binds tighter than ||, so this reads: newer installed, or identical installed and
            // not partial, or fully installed; identical but partial falls through to the blocking
            // and partial checks.
            if (product.IsNewerInstalled || 
                (product.IsIdenticalInstalled && 
                 product.ProductInstallationState != ProductInstallationState.PartiallyInstalled || 
                 product.ProductInstallationState == ProductInstallationState.FullyInstalled))
            {
                return StateIndicator.Full;
            }

            if (product.HasInstallationBlockingIssues)
            {
                return StateIndicator.Blocked;
            }

            if (product.ProductInstallationState == ProductInstallationState.PartiallyInstalled)
            {
                return StateIndicator.Partial;
            }

            return StateIndicator.None;
        }

        private void OpenHomePageLink(object obj)
        {
            // The command is created even without a link; HasHomePageLink tells whether there is a
            // link to open.
            BrowserService.Instance.TryOpenUrl(this.homePageLink);
        }        
    }
}
