namespace Telerik.CommonInstaller.Application.Services
{
    /// <summary>
    /// Lists product actions, values 0 to 6, from no install through uninstall, plus
    /// already-installed and unable-to-install states.
    /// </summary>
    public enum ProductStatusAction
    {
        NotInstall = 0,
        Install = 1,
        Modify = 2,
        Repair = 3,
        Uninstall = 4,
        AlreadyInstalled = 5,
        UnableToInstall = 6,
    }
}
