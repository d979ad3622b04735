/*
 * Gives installer code two interfaces over the Windows Installer API: one that changes the system
 * (logging, install, uninstall and UI hooks) and one that queries products and features.
 * WindowsInstaller implements both. It forwards operations to the static Installer methods, and it
 * copies library ProductInstallation and FeatureInstallation objects into this namespace's wrapper
 * types, so callers work only with the interfaces and wrappers. It keeps no state of its own.
 */
using Microsoft.Deployment.WindowsInstaller;
using System.Collections.Generic;
using System.Linq;

namespace Telerik.CommonInstaller.MsiWrappers.WindowsInstaller
{
    public interface IWindowsInstallerOperator
    {
        void EnableLog(InstallLogModes logModes, string logFile, bool forAppend, bool autoFlush);
        void InstallProduct(string packagePath, string commandLine);
        void UninstallProduct(string productCode, string commandLine);
        ExternalUIHandler SetExternalUI(ExternalUIHandler uiHandler, InstallLogModes messageFilter);
        InstallUIOptions SetInternalUI(InstallUIOptions uiOptions);
    }

    public interface IWindowsInstallerDetector
    {
        ProductInstallation GetProduct(string productCode);
        IEnumerable<ProductInstallation> GetRelatedProducts(string upgradeCode);
        FeatureInstallation GetFeature(string featureId, string productCode);
    }

    public class WindowsInstaller : IWindowsInstallerOperator, IWindowsInstallerDetector
    {
        //IWindowsInstallerOperator members
        public void EnableLog(InstallLogModes logModes, string logFile, bool forAppend, bool autoFlush)
        {
            Installer.EnableLog(logModes, logFile, forAppend, autoFlush);
        }

        public void InstallProduct(string packagePath, string commandLine)
        {
            Installer.InstallProduct(packagePath, commandLine);
        }

        public void UninstallProduct(string productCode, string commandLine)
        {
            // Uninstalling sets the product's state to InstallState.Absent through
            // ConfigureProduct, and the 0 is the install level argument that call takes alongside
            // the state.
            Installer.ConfigureProduct(productCode, 0, InstallState.Absent, commandLine);
        }

        public ExternalUIHandler SetExternalUI(ExternalUIHandler uiHandler, InstallLogModes messageFilter)
        {
            // Returns the handler that was set before, so a caller can restore it later.
            return Installer.SetExternalUI(uiHandler, messageFilter); 
        }

        public InstallUIOptions SetInternalUI(InstallUIOptions uiOptions)
        {
            return Installer.SetInternalUI(uiOptions);
        }

        //IWindowsInstallerDetector members
        public ProductInstallation GetProduct(string productCode)
        {
            var product = new Microsoft.Deployment.WindowsInstaller.ProductInstallation(productCode);
            // The wrapper constructor throws ArgumentNullException if the library reports the
            // product as installed but gives no version.
            return new ProductInstallation(product.ProductName, product.ProductVersion, product.ProductCode, product.IsInstalled);
        }

        public IEnumerable<ProductInstallation> GetRelatedProducts(string upgradeCode)
        {
            var products = Microsoft.Deployment.WindowsInstaller.ProductInstallation.GetRelatedProducts(upgradeCode);
            // Only installed related products are returned, and because Where and Select are
            // deferred, the filtering and wrapping run again each time the sequence is enumerated.
            return products.Where(p => p.IsInstalled).Select(p => new ProductInstallation(p.ProductName, p.ProductVersion, p.ProductCode, p.IsInstalled ));
        }

        public FeatureInstallation GetFeature(string featureId, string productCode)
        {
            var feature = new Microsoft.Deployment.WindowsInstaller.FeatureInstallation(featureId, productCode);
            return new FeatureInstallation(feature);
        }
    }
}
