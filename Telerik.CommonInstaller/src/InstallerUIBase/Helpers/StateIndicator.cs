namespace Telerik.CommonInstaller.InstallerUIBase.Helpers
{
    /// <summary>
    /// Full, partial, none or blocked state shown for a product; warning or positive for a feature.
    /// </summary>
    public enum StateIndicator
    {
        Full,
        Partial,
        None,
        Blocked,
        Warning,
        Positive
    }
}
