using Telerik.CommonInstaller.Application.Helpers.RelatedInstallerDetector;

namespace Telerik.CommonInstaller.Application.DataModel.ProductVersionDetection
{
    /// <summary>
    /// An installed product version known only by how it relates to the catalogue's installers.
    /// </summary>
    public interface IUndeterminedProductVersion : IInstalledProductVersion
    {
        InstallerRelation Relation { get; }
    }
}
