/*
 * Determines which version of the product is installed by combining two sources. The first is the
 * versions found by InstalledProductDetector, and the second is the installations that
 * RelatedInstallationsDetector relates to each MSI installer in the install info.
 * GetLatestInstalledProductVersion ranks the answers: a newer related installation wins, then the
 * latest detected version, then an older, parallel, conflicting or identical related installation,
 * and otherwise null. CheckMultipleVersionsInstalled uses the same two sources, and every call
 * queries the detectors again.
 */
using System.Linq;
using Telerik.CommonInstaller.Application.DataModel;
using Telerik.CommonInstaller.Application.Helpers.RelatedInstallerDetector;
using Telerik.CommonInstaller.Application.DataModel.ProductVersionDetection;
using Telerik.CommonInstaller.DataModels.Interfaces;

namespace Telerik.CommonInstaller.Application.Helpers
{
    public class ProductVersionDetector : IProductVersionDetector
    {
        private readonly RelatedInstallationsDetector relatedInstallerDetector;

        private readonly InstalledProductDetector determinedProductVersionsDetector;

        private readonly IInstallInfo installInfo;

        public ProductVersionDetector(IInstallInfo installInfo, InstalledProductDetector determinedProductVersionsDetector, RelatedInstallationsDetector relatedInstallerDetector)
        {
            this.relatedInstallerDetector = relatedInstallerDetector;
            this.determinedProductVersionsDetector = determinedProductVersionsDetector;
            this.installInfo = installInfo;
        }

        public bool CheckMultipleVersionsInstalled()
        {
            // More than one detected version is enough; related installations are only checked
            // when there is at most one.
            if (this.determinedProductVersionsDetector.GetInstalledVersions().Count > 1)
            {
                return true;
            }

            // Only packages whose installer is an IMsiInstallerInfo are passed to the related
            // installation detector.
            var msiInstallers = installInfo.InstallPackages.Where(p => p.Installer is IMsiInstallerInfo).Select(p => p.Installer as IMsiInstallerInfo).ToArray();
            foreach (var installer in msiInstallers)
            {
                var relatedInstallations = this.relatedInstallerDetector.GetRelatedInstallations(installer);
                // Any relation counts, so two related installations of one installer return true
                // even if neither is a newer version.
                if (relatedInstallations.Count > 1)
                {
                    return true;
                }
            }

            return false;
        }

        public virtual IInstalledProductVersion GetLatestInstalledProductVersion()
        {
            // A newer related installation is checked first, so it outranks any detected version.
            IInstalledProductVersion latestProductVersion = this.CheckForNewerInstalledUndeterminedVersion();
            if (latestProductVersion != null)
            {
                return latestProductVersion;
            }

            latestProductVersion = this.GetLatestInstalledDeterminedVersion();
            if (latestProductVersion != null)
            {
                return latestProductVersion;
            }

            IUndeterminedProductVersion undeterminedProductVersion = this.CheckForOlderOrSameInstalledUndeterminedVersions();
            return undeterminedProductVersion;
        }

        private IUndeterminedProductVersion CheckForOlderOrSameInstalledUndeterminedVersions()
        {
            var msiInstallers = installInfo.InstallPackages.Where(p => p.Installer is IMsiInstallerInfo).Select(p => p.Installer as IMsiInstallerInfo).ToArray();
            foreach (var installer in msiInstallers)
            {
                // NewerVersion is left out because it was handled first. The first matching
                // relation of the first MSI installer that has one is returned, so the result
                // depends on package order and detector order.
                var relatedInstallations = this.relatedInstallerDetector.GetRelatedInstallations(installer).Where(i => i.Relation == InstallerRelation.PreviousVersion ||
                        i.Relation == InstallerRelation.ParallelPreviousVersion || i.Relation == InstallerRelation.ConflictingVersion || i.Relation == InstallerRelation.Identical);
                if (relatedInstallations.Any())
                {
                    return new UndeterminedProductVersion(relatedInstallations.First().Relation);
                }
            }

            return null;
        }

        private IUndeterminedProductVersion CheckForNewerInstalledUndeterminedVersion()
        {
            var msiInstallers = installInfo.InstallPackages.Where(p => p.Installer is IMsiInstallerInfo).Select(p => p.Installer as IMsiInstallerInfo).ToArray();
            foreach (var installer in msiInstallers)
            {
                var relatedInstallations = this.relatedInstallerDetector.GetRelatedInstallations(installer).Where(i => i.Relation == InstallerRelation.NewerVersion).ToArray();
                if (relatedInstallations.Any(i => i.Relation == InstallerRelation.NewerVersion))
                {
                    return new UndeterminedProductVersion(InstallerRelation.NewerVersion);
                }
            }

            return null;
        }

        private IDeterminedProductVersion GetLatestInstalledDeterminedVersion()
        {
            var installedProducts = this.determinedProductVersionsDetector.GetInstalledVersions();

            // An empty list gives null. With equal launch dates the stable OrderBy keeps input
            // order, so the last listed of the tied versions is returned.
            ProductVersion latestProductVersion = installedProducts.OrderBy(x => x.LaunchDate).LastOrDefault();
            return latestProductVersion;
        }
    }
}
