/*
 * Builds a page of the requested type for the supplied navigation view model.
 */
namespace Telerik.CommonInstaller.InstallerUIBase.Navigation
{
    public interface INavigationPageFactory
    {
        TPage Create<TPage>(NavigationPageViewModel dataContext) where TPage : INavigationPage, new();
    }
}
