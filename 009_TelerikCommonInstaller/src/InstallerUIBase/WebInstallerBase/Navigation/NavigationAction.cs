namespace Telerik.CommonInstaller.InstallerUIBase.WebInstallerBase.Navigation
{
    /// <summary>
    /// Targets and steps for moving between installer pages.
    /// </summary>
    public enum NavigationAction
    {
        Back,
        Preview,
        Customization,
        Option,
        Authenticate,
        Install,
        InstallationFinished,
        ErrorDetails
    }
}
