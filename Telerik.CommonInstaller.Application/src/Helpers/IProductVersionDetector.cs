using Telerik.CommonInstaller.Application.DataModel.ProductVersionDetection;

namespace Telerik.CommonInstaller.Application.Helpers
{
    /// <summary>
    /// Finds which version of a product is installed.
    /// </summary>
    public interface IProductVersionDetector
    {
        IInstalledProductVersion GetLatestInstalledProductVersion();
    }
}
