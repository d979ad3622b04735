namespace Telerik.CommonInstaller.Installation.Helpers
{
    /// <summary>
    /// Answers returned for an installer message.
    /// </summary>
    public enum InstallerMessageResult
    {
        Error,
        None,
        OK,
        Cancel,
        Abort,
        Retry,
        Ignore,
        Yes,
        No
    }
}
