namespace Telerik.CommonInstaller.Installation.Helpers
{
    /// <summary>
    /// Kinds of installer prompts the setup screens can show. AutoExit and MsiInstallation are the
    /// application layer's names for the restart and installer-busy prompts.
    /// </summary>
    public enum DialogType
    {
        Error,
        FatalExit,
        FilesInUse,
        OutOfDiskSpace,
        ResolveSource,
        UserMessage,
        Warning,
        ShowDialog,
        RestartRequired,
        InstallationInProgress,
        AutoExit = RestartRequired,
        MsiInstallation = InstallationInProgress
    }
}
