/*
 * Converts an installer relation into the product version relation of the same name.
 */
namespace Telerik.CommonInstaller.Application.Helpers.RelatedInstallerDetector
{
    using Telerik.CommonInstaller.Application.DataModel;

    public static class InstallerRelationExtensions
    {
        /// <summary>
        /// Each named member maps to its namesake. Any value without a case falls back to None
        /// instead of throwing, unlike ToDialogOptionsList and ToConfiguration.
        /// </summary>
        public static ProductVersionRelation ToProductVersionRelation(this InstallerRelation installerRelation)
        {
            switch (installerRelation)
            {
                case InstallerRelation.None:
                    return ProductVersionRelation.None;
                case InstallerRelation.PreviousVersion:
                    return ProductVersionRelation.PreviousVersion;
                case InstallerRelation.ParallelPreviousVersion:
                    return ProductVersionRelation.ParallelPreviousVersion;
                case InstallerRelation.Identical:
                    return ProductVersionRelation.Identical;
                case InstallerRelation.NewerVersion:
                    return ProductVersionRelation.NewerVersion;
                case InstallerRelation.ConflictingVersion:
                    return ProductVersionRelation.ConflictingVersion;
                default:
                    return ProductVersionRelation.None;
            }
        }

    }
}
