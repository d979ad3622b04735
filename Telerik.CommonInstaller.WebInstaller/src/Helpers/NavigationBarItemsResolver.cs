/*
 * Maps each wizard page type to the navigation bar item that stands for it, so the bar can list
 * every step and pick the one for a given page. The mapping is built once in the constructor as an
 * ordered list. Its order is the order GetNavigationBarItemsList returns, with Summary created as
 * the last item.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Telerik.CommonInstaller.InstallerUIBase.Navigation;
using Telerik.CommonInstaller.WebInstaller.Pages;

namespace Telerik.CommonInstaller.WebInstaller.Helpers
{
    public class NavigationBarItemsResolver
    {
        private const string WelcomeNavigationBarItemName = "Welcome";
        private const string OptionsNavigationBarItemName = "Options";
        private const string RegistrationNavigationBarItemName = "Registration";
        private const string InstallationNavigationBarItemName = "Installation";
        private const string SummaryNavigationBarItemName = "Summary";

        /// <summary>
        /// A list of pairs rather than a dictionary keeps the insertion order that
        /// GetNavigationBarItemsList returns.
        /// </summary>
        private IList<KeyValuePair<Type, NavigationBarItem>> navigationBarItems;

        public NavigationBarItemsResolver()
            : base()
        {
            this.InitializeItems();
        }

        public IList<NavigationBarItem> GetNavigationBarItemsList()
        {
            // Builds a new list on every call, so callers cannot change the stored mapping's order
            // or membership.
            return this.navigationBarItems.Select(kvp => kvp.Value).ToList();
        }

        public virtual NavigationBarItem GetNavigationBarItemByNavigationPage(INavigationPage navigationPage)
        {
            var navigationPageType = navigationPage.GetType();
            // Matches the page's runtime type exactly, not its base types. Single throws if that
            // type is absent from the mapping or appears twice, and a null page throws on GetType.
            var navigationBarItem = this.navigationBarItems.Single(kvp => kvp.Key == navigationPageType).Value;

            return navigationBarItem;
        }

        private void InitializeItems()
        {
            this.navigationBarItems = new List<KeyValuePair<Type, NavigationBarItem>>
            {
                new KeyValuePair<Type, NavigationBarItem>(typeof(ProductsSelectionPage),   new NavigationBarItem(WelcomeNavigationBarItemName)),
                new KeyValuePair<Type, NavigationBarItem>(typeof(ProductsOptionPage), new NavigationBarItem(OptionsNavigationBarItemName)),
                new KeyValuePair<Type, NavigationBarItem>(typeof(AuthenticationPage), new NavigationBarItem(RegistrationNavigationBarItemName)),
                new KeyValuePair<Type, NavigationBarItem>(typeof(InstallationProgressPage), new NavigationBarItem(InstallationNavigationBarItemName)),
                new KeyValuePair<Type, NavigationBarItem>(typeof(SummaryPage), new NavigationBarItem(SummaryNavigationBarItemName, isLast: true))
            };
        }
    }
}
