namespace Telerik.CommonInstaller.Application.DataModel
{
    /// <summary>
    /// The account the TeamPulse application runs under: the default one, or another whose name
    /// and password are passed to the installer.
    /// </summary>
    public enum TeamPulseApplicationAuthenticationMode
    {
        Default,
        Other
    }
}
