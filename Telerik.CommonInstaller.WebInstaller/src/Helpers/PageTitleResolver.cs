/*
 * Supplies the heading text for each wizard page by looking up the page control's runtime type in
 * a dictionary that the constructor fills once.
 */
using System;
using System.Collections.Generic;

using Telerik.CommonInstaller.WebInstaller.Pages;

namespace Telerik.CommonInstaller.WebInstaller.Helpers
{
    using System.Windows.Controls;

    internal class PageTitleResolver
    {
        private const string ProductsSelectionPageTitle = "Select Products to Install";
        private const string ProductsOptionPageTitle = "Customize Configuration";
        private const string AuthenticationPageTitle = "Sign Up or Log In";
        private const string InstallationProgressPageTitle = "Your Tools Are Installing Now";
        private const string SummaryPageTitle = "Installation Completed";

        private Dictionary<Type, string> pageTitles;

        public PageTitleResolver()
        {
            this.InitializePageTitles();
        }

        public string GetTitleByPage(UserControl page)
        {
            Type pageType = page.GetType();
            // The indexer throws KeyNotFoundException for any type not added in
            // InitializePageTitles, including subclasses of the listed pages.
            string title = this.pageTitles[pageType];
            return title;
        }

        private void InitializePageTitles()
        {
            // Add throws on a duplicate key, so each page type can be registered only once.
            this.pageTitles = new Dictionary<Type, string>();
            this.pageTitles.Add(typeof(ProductsSelectionPage), ProductsSelectionPageTitle);
            this.pageTitles.Add(typeof(ProductsOptionPage), ProductsOptionPageTitle);
            this.pageTitles.Add(typeof(AuthenticationPage), AuthenticationPageTitle);
            this.pageTitles.Add(typeof(InstallationProgressPage), InstallationProgressPageTitle);
            this.pageTitles.Add(typeof(SummaryPage), SummaryPageTitle);
        }
    }
}
