namespace Telerik.CommonInstaller.SystemWrappers.Registry
{
    /// <summary>
    /// Registry hive to open; the upper-case names are the spellings some callers use for the same
    /// hives.
    /// </summary>
    public enum RegistryRoot
    {
        ClassesRoot,
        CurrentUser,
        LocalMachine,
        CURRENT_USER = CurrentUser,
        LOCAL_MACHINE = LocalMachine,
        HKEY_CURRENT_USER = CurrentUser,
        HKEY_LOCAL_MACHINE = LocalMachine
    }
}
