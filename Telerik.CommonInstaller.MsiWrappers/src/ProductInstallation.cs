/*
 * Holds a product's name, version, product code and installed flag, set once in the constructor
 * because every setter is private.
 */
using System;

namespace Telerik.CommonInstaller.MsiWrappers.WindowsInstaller
{
    public class ProductInstallation
    {
        private System.Version _productVersion;
        private bool _isInstalled;
        private string _productName;
        private Guid _productCode;

        public ProductInstallation(string productName, Version productVersion, string productCode, bool isInstalled)
        {
            // An installed product must have a version, but an uninstalled one may have a null
            // version.
            if (isInstalled && productVersion == null)
                throw new ArgumentNullException("productVersion", "productVersion cannot be null if product is installed.");
            
            this.ProductName = productName;
            
            // A null or empty code leaves ProductCode as Guid.Empty, while a non-empty string that
            // is not a valid GUID makes the Guid constructor throw FormatException.
            if (!string.IsNullOrEmpty(productCode))
                this.ProductCode = new Guid(productCode);

            this.ProductVersion = productVersion;
            this.IsInstalled = isInstalled;
        }

        public virtual Version ProductVersion
        {
            get { return _productVersion; }
            private set { _productVersion = value; }
        }

        public virtual bool IsInstalled
        {
            get { return _isInstalled; }
            private set { _isInstalled = value; }
        }

        public string ProductName
        {
            get { return _productName; }
            private set { _productName = value; }
        }

        public Guid ProductCode
        {
            get { return _productCode; }
            private set { _productCode = value; }
        }
    }
}
