/*
 * The moves a web installer page can request, from ordinary paging to authentication, installation
 * and error details.
 */
namespace Telerik.CommonInstaller.InstallerUIBase.WebInstallerBase.Navigation
{
    public enum NavigationAction
    {
        Back,
        Next,
        Preview,
        Customization,
        Option,
        Authenticate,
        SkipAuthentication,
        Install,
        InstallationFinished,
        Finish,
        ErrorDetails
    }
}
