/*
 * Exposes only the PackagePolicy; the product code stays on the concrete strategy.
 */
namespace Telerik.CommonInstaller.DataModels.Interfaces
{
    public interface IInstallStrategy
    {
        PackagePolicy PackagePolicy { get; }
    }
}
