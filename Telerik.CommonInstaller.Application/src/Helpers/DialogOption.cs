namespace Telerik.CommonInstaller.Application.Helpers
{
    /// <summary>
    /// A button the user can answer a dialog with.
    /// </summary>
    public enum DialogOption
    {
        None,
        OK,
        Cancel,
        Abort,
        Retry,
        Ignore,
        Yes,
        No,
        Close,
        Minimize
    }
}
