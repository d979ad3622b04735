/*
 * Classifies how a second MSI installer relates to an original one. It compares upgrade code,
 * product code and version, then uses the original's upgrade strategy to decide among older
 * versions. It also defines RelatedInstaller, which pairs an installer with that relation.
 */
namespace Telerik.CommonInstaller.Application.Helpers.RelatedInstallerDetector
{
    using System;
    using Telerik.CommonInstaller.DataModels;
    using Telerik.CommonInstaller.DataModels.Interfaces;

    public static class MsiInstallerInfoExtensions
    {
        /// <summary>
        /// Checks run in order and the first match wins. A different upgrade code gives None; the
        /// same product code and version gives Identical. Sharing just one of the two gives
        /// ConflictingVersion, and a higher installer version gives NewerVersion.
        /// </summary>
        public static InstallerRelation GetRelation(this IMsiInstallerInfo originalInstaller, IMsiInstallerInfo installer)
        {
            if (originalInstaller.UpgradeCode != installer.UpgradeCode)
            {
                return InstallerRelation.None;
            }
            if (originalInstaller.ProductCode == installer.ProductCode &&
                originalInstaller.Version == installer.Version &&
                originalInstaller.UpgradeCode == installer.UpgradeCode)
            {
                return InstallerRelation.Identical;
            }
            if (originalInstaller.ProductCode == installer.ProductCode ||
                originalInstaller.Version == installer.Version)
            {
                return InstallerRelation.ConflictingVersion;
            }
            if (originalInstaller.Version < installer.Version)
            {
                return InstallerRelation.NewerVersion;
            }

            if (originalInstaller.Version > installer.Version)
            {

                // Example: original 3.2.5 with ParallelMajorMinorUpgrade gives PreviousVersion
                // against 3.2.1 and ParallelPreviousVersion against 3.1.9. SimpleUpgrade gives
                // PreviousVersion for both, and any other strategy falls through to None.
                switch (originalInstaller.UpgradeStrategy)
                {
                    case UpgradeStrategy.ParallelMajorMinorUpgrade:
                        if (originalInstaller.Version.Major == installer.Version.Major && originalInstaller.Version.Minor == installer.Version.Minor)
                        {
                            return InstallerRelation.PreviousVersion;
                        }
                        return InstallerRelation.ParallelPreviousVersion;
                    case UpgradeStrategy.SimpleUpgrade:
                        return InstallerRelation.PreviousVersion;
                }
            }
            return InstallerRelation.None;
        }
    }

    public class RelatedInstaller
    {
        public RelatedInstaller(IInstallerInfo installer, InstallerRelation relation)
        {
            this.Installer = installer;
            this.Relation = relation;
        }

        public IInstallerInfo Installer { get; private set; }
        /// <summary>
        /// Relation is virtual, so a subclass can report a relation other than the one passed to
        /// the constructor.
        /// </summary>
        public virtual InstallerRelation Relation { get; private set; }
    }
}
