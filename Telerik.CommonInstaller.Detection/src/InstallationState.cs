namespace Telerik.CommonInstaller.Detection
{
    /// <summary>
    /// Result of a detection check. The detector returns only NotInstalled or Installed; the other
    /// names are the spellings the application layer uses for the same two states.
    /// </summary>
    public enum InstallationState
    {
        NotInstalled,
        Installed,
        Uninstalled = NotInstalled,
        NotInstalledComponent = NotInstalled,
        FullyInstalled = Installed
    }
}
