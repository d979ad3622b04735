// Stand-in for the Windows Installer managed API (Microsoft.Deployment.WindowsInstaller): a
// feature of a product in the product table (ProductTable.cs).
namespace Microsoft.Deployment.WindowsInstaller
{
    /// <summary>
    /// A feature is Local when its product is installed with it, else Absent.
    /// </summary>
    public class FeatureInstallation
    {
        public FeatureInstallation(string featureName, string productCode)
        {
            var product = ProductTable.Find(productCode);
            this.State = product != null && product.Features.Contains(featureName) ? InstallState.Local : InstallState.Absent;
        }

        public InstallState State { get; private set; }
    }
}
