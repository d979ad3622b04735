/*
 * The main window view model for the web installer, adding a navigation bar and a page title to
 * the shared MainWindowViewModel. The constructor builds the navigation bar view model on the same
 * navigation controller, so both this class and the bar react to its page changes. Each page
 * change resolves a new title for the current page through PageTitleResolver.
 */
using Telerik.CommonInstaller.InstallerUIBase.Dialogs.Interfaces;
using Telerik.CommonInstaller.InstallerUIBase.Navigation;
using Telerik.CommonInstaller.WebInstaller.Helpers;

namespace Telerik.CommonInstaller.WebInstaller.ViewModels
{
    public class WebInstallerMainWindowViewModel : MainWindowViewModel
    {
        private readonly IGenericDialogService dialogService;
        private readonly PageTitleResolver pageTitleResolver;
        private string currentPageTitle;

        public WebInstallerMainWindowViewModel(NavigationControllerBase navigationController, IGenericDialogService dialogService)
            : base(navigationController)
        {
            this.dialogService = dialogService;
            var navigationBarItemsResolver = new NavigationBarItemsResolver();
            this.NavigationBarViewModel = new NavigationBarViewModel(navigationController, navigationBarItemsResolver);

            this.pageTitleResolver = new PageTitleResolver();
        }

        public string CurrentPageTitle
        {
            get
            {
                return this.currentPageTitle;
            }

            set
            {
                // Skipping equal values avoids raising PropertyChanged when consecutive pages
                // resolve to the same title.
                if (this.currentPageTitle == value)
                {
                    return;
                }

                this.currentPageTitle = value;
                this.RaisePropertyChanged("CurrentPageTitle");
            }
        }

        public NavigationBarViewModel NavigationBarViewModel { get; set; }

        protected override void PageChanged(object sender, PageChangedEventArgs e)
        {
            // The base handler runs before the title lookup, which reads CurrentPage rather than
            // e.CurrentPage.
            base.PageChanged(sender, e);
            this.CurrentPageTitle = this.pageTitleResolver.GetTitleByPage(this.CurrentPage); 
        }
    }
}
