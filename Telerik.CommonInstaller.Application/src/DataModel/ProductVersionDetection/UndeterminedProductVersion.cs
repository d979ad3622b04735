/*
 * Wraps one InstallerRelation, fixed at construction, as an IUndeterminedProductVersion;
 * ProductVersionDetector builds these from the related installations it detects.
 */
using Telerik.CommonInstaller.Application.Helpers.RelatedInstallerDetector;

namespace Telerik.CommonInstaller.Application.DataModel.ProductVersionDetection
{
    public class UndeterminedProductVersion : IUndeterminedProductVersion
    {
        public UndeterminedProductVersion(InstallerRelation relation)
        {
            this.Relation = relation;
        }

        public InstallerRelation Relation { get; private set; }
    }
}
