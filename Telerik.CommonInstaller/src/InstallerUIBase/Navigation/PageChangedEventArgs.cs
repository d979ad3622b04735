/*
 * Event data carrying the page that became current after a page change; the page is set once at
 * construction.
 */
namespace Telerik.CommonInstaller.InstallerUIBase.Navigation
{
    using System;

    public class PageChangedEventArgs : EventArgs
    {
        public PageChangedEventArgs(INavigationPage currentPage)
        {
            this.CurrentPage = currentPage;
        }

        public INavigationPage CurrentPage { get; private set; }
    }
}
