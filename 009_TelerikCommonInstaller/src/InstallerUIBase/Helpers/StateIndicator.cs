namespace Telerik.CommonInstaller.InstallerUIBase.Helpers
{
    /// <summary>
    /// Full, partial, none or blocked state shown for an item.
    /// </summary>
    public enum StateIndicator
    {
        Full,
        Partial,
        None,
        Blocked
    }
}
