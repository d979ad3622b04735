namespace Telerik.CommonInstaller.Installation.Helpers
{
    /// <summary>
    /// Kinds of installer prompts the setup screens can show.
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
        InstallationInProgress
    }
}
