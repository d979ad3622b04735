// Stand-in for the Windows Installer managed API (Microsoft.Deployment.WindowsInstaller): a
// product as the product table (ProductTable.cs) records it.
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Deployment.WindowsInstaller
{
    /// <summary>
    /// An installed product, or, for a code the table does not hold, a product that reads as not
    /// installed (no name, no version).
    /// </summary>
    public class ProductInstallation
    {
        private readonly ProductRecord record;

        public ProductInstallation(string productCode)
            : this(ProductTable.Find(productCode), productCode)
        {
        }

        private ProductInstallation(ProductRecord record, string productCode)
        {
            this.record = record;
            this.ProductCode = record != null ? record.ProductCode : productCode;
        }

        public string ProductCode { get; private set; }

        public bool IsInstalled
        {
            get { return this.record != null; }
        }

        public string ProductName
        {
            get { return this.record != null ? this.record.ProductName : null; }
        }

        public System.Version ProductVersion
        {
            get { return this.record != null ? this.record.ProductVersion : null; }
        }

        /// <summary>
        /// The installed products that share the upgrade code.
        /// </summary>
        public static IEnumerable<ProductInstallation> GetRelatedProducts(string upgradeCode)
        {
            var code = ProductTable.NormalizeCode(upgradeCode);
            return ProductTable.ReadAll()
                .Where(p => p.UpgradeCode == code)
                .Select(p => new ProductInstallation(p, p.ProductCode))
                .ToList();
        }
    }
}
