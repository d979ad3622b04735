namespace Telerik.CommonInstaller.Installation.Helpers
{
    /// <summary>
    /// Answers returned for an installer message; closing the dialog (Close) answers Cancel.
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
        No,
        Close = Cancel
    }
}
