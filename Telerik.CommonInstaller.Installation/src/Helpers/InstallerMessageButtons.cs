namespace Telerik.CommonInstaller.Installation.Helpers
{
    /// <summary>
    /// Button sets an installer message may ask for; Ok and OkCancel are other spellings of OK and
    /// OKCancel.
    /// </summary>
    public enum InstallerMessageButtons
    {
        OK,
        OKCancel,
        AbortRetryIgnore,
        YesNoCancel,
        YesNo,
        RetryCancel,
        Ok = OK,
        OkCancel = OKCancel
    }
}
