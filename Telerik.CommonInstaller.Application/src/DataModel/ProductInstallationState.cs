namespace Telerik.CommonInstaller.Application.DataModel
{
    /// <summary>
    /// How much of a product version is installed on this machine.
    /// </summary>
    public enum ProductInstallationState
    {
        NotInstalled,
        PartiallyInstalled,
        FullyInstalled
    }
}
