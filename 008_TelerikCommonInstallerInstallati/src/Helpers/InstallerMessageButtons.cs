namespace Telerik.CommonInstaller.Installation.Helpers
{
    /// <summary>
    /// Button sets an installer message may ask for.
    /// </summary>
    public enum InstallerMessageButtons
    {
        OK,
        OKCancel,
        AbortRetryIgnore,
        YesNoCancel,
        YesNo,
        RetryCancel
    }
}
