/*
 * Holds a product's name, version and license text. The one-argument constructor leaves version
 * and license null, and all three stay publicly settable.
 */
namespace Telerik.CommonInstaller.Application.ErrorReports.ProductInstallation
{
    public class ProductInfo
    {
        public ProductInfo(string productName) : this(productName, null, null)
        {
        }

        public ProductInfo(string productName, string productVersion, string productLicense)
        {
            this.ProductName = productName;
            this.ProductVersion = productVersion;
            this.ProductLicense = productLicense;
        }

        public string ProductName { get; set; }
        public string ProductVersion { get; set; }
        public string ProductLicense { get; set; }
    }
}
