namespace Telerik.CommonInstaller.Application.DataModel
{
    /// <summary>
    /// The licence of a product version as the application layer sees it.
    /// </summary>
    public enum LicenseType
    {
        Free,
        Trial,
        Purchase
    }
}
