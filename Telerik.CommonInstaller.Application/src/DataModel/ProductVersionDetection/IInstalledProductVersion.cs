namespace Telerik.CommonInstaller.Application.DataModel.ProductVersionDetection
{
    /// <summary>
    /// A product version found installed on this machine.
    /// </summary>
    public interface IInstalledProductVersion
    {
    }
}
