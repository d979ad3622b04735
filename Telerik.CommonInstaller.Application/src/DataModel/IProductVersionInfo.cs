namespace Telerik.CommonInstaller.Application.DataModel
{
    /// <summary>
    /// What a summary tells of a product version.
    /// </summary>
    public interface IProductVersionInfo
    {
        string Code { get; }

        string Name { get; }

        string Group { get; }

        string Version { get; }

        LicenseType LicenseType { get; }
    }
}
