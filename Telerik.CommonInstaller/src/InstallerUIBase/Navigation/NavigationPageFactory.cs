/*
 * Builds a page by calling its parameterless constructor and setting the given view model as its
 * DataContext.
 */
namespace Telerik.CommonInstaller.InstallerUIBase.Navigation
{
    public class NavigationPageFactory : INavigationPageFactory
    {
        public TPage Create<TPage>(NavigationPageViewModel dataContext) where TPage : INavigationPage, new()
        {
            var page = new TPage();
            page.DataContext = dataContext;

            return page;
        }
    }
}
