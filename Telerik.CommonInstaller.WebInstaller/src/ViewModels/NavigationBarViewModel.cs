/*
 * Keeps the web installer's navigation bar in step with the current page. The constructor builds
 * the item list once through the resolver. Each PageChanged event from the navigation controller
 * maps the new page back to one of those items and sets the state of every item again: earlier
 * items become Passed, the matching one Current, and later ones NotPassed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.CommonInstaller.InstallerUIBase.Navigation;
using Telerik.CommonInstaller.InstallerUIBase.ViewModels;
using Telerik.CommonInstaller.WebInstaller.Helpers;

namespace Telerik.CommonInstaller.WebInstaller.ViewModels
{
    public class NavigationBarViewModel : ViewModelBase
    {
        private readonly NavigationBarItemsResolver navigationBarItemsResolver;

        public NavigationBarViewModel(NavigationControllerBase navigationController, NavigationBarItemsResolver navigationBarItemsResolver)
        {
            this.navigationBarItemsResolver = navigationBarItemsResolver;
            this.NavigationBarItems = navigationBarItemsResolver.GetNavigationBarItemsList();

            navigationController.PageChanged += NavigationController_PageChanged;
        }

        public IList<NavigationBarItem> NavigationBarItems { get; set; }

        private void UpdateItemsState(INavigationPage navigationPage)
        {
            // With no items there is nothing to update, so the resolver is not consulted.
            if (this.NavigationBarItems.Count == 0)
            {
                return;
            }

            var currentNavigationItem = navigationBarItemsResolver.GetNavigationBarItemByNavigationPage(navigationPage);
            // For the third of five items idx is 2, so Take(2) marks the first two Passed and
            // Skip(3) marks the last two NotPassed. If the resolved item is not in the list,
            // IndexOf gives -1, so nothing is Passed and every item is set NotPassed before the
            // resolved item is made Current.
            var idx = this.NavigationBarItems.IndexOf(currentNavigationItem);

            this.NavigationBarItems.Take(idx).ToList().ForEach(item => item.NavigationBarItemState = NavigationBarItemState.Passed);
            this.NavigationBarItems.Skip(idx + 1).ToList().ForEach(item => item.NavigationBarItemState = NavigationBarItemState.NotPassed);

            currentNavigationItem.NavigationBarItemState = NavigationBarItemState.Current;
        }

        private void NavigationController_PageChanged(object sender, PageChangedEventArgs e)
        {
            var currentPage = e.CurrentPage;
            this.UpdateItemsState(currentPage);
        }
    }
}
