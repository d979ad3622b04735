/*
 * Finds installers related to a given MSI installer and labels each with its relation. The base
 * detector asks an InstallationDetectorHelper for installers sharing the given upgrade code and
 * classifies them with GetRelation. The derived detector also looks up installers under each
 * upgrade code in the installer's RelatedInstallersUpgradeCodes and classifies those by version
 * alone.
 */
using Telerik.CommonInstaller.DataModels.Interfaces;

namespace Telerik.CommonInstaller.Application.Helpers.RelatedInstallerDetector
{
    using System.Collections.Generic;
    using System.Linq;
    using Telerik.CommonInstaller.Detection;

    public class RelatedInstallationsDetector
    {
        private InstallationDetectorHelper installationDetectorHelper;
        /// <summary>
        /// The helper is created on first access and reused for the detector's lifetime. The
        /// property is virtual, so a subclass can supply its own helper.
        /// </summary>
        protected virtual InstallationDetectorHelper InstallationDetectorHelper
        {
            get
            {
                if (installationDetectorHelper == null)
                {
                    installationDetectorHelper = new InstallationDetectorHelper();
                }
                return installationDetectorHelper;
            }
        }
         public virtual IList<RelatedInstaller> GetRelatedInstallations(IMsiInstallerInfo installer)
        {
            var relatedInstallers = InstallationDetectorHelper.GetRelatedInstallers(installer.UpgradeCode);

            return relatedInstallers.Select(p => new RelatedInstaller(p, installer.GetRelation(p))).ToArray();
        }
    }

    public class RelatedProductsInstallationsDetector : RelatedInstallationsDetector
    {
        /// <summary>
        /// This overrides the base method, so a call through a
        /// RelatedInstallationsDetector reference runs this version.
        /// </summary>
        public override IList<RelatedInstaller> GetRelatedInstallations(IMsiInstallerInfo installer)
        {
            var relatedInstallers = InstallationDetectorHelper.GetRelatedInstallers(installer.UpgradeCode);

            var underlyingInstallers = relatedInstallers.Select(i => new RelatedInstaller(i, installer.GetRelation(i)));

            // Without a list of related upgrade codes the result matches the base behaviour.
            // Otherwise the related-product entries come first, followed by the same-upgrade-code
            // entries.
            var relatedToPackage = installer.RelatedInstallersUpgradeCodes;
            if (relatedToPackage == null)
            {
                return underlyingInstallers.ToArray();
            }
            var PIM2015Installers = GetRelatedToProductInstallers(installer, relatedToPackage);
            return PIM2015Installers.Union(underlyingInstallers).ToArray();
        }

         private IList<RelatedInstaller> GetRelatedToProductInstallers(IMsiInstallerInfo installer, IList<System.Guid> relatedProductsUpgradeCodes)
        {
            // Queries the helper once per listed upgrade code and flattens all results into one
            // array.
            var relatedToProductInstallers =
                    relatedProductsUpgradeCodes.SelectMany(g => InstallationDetectorHelper.GetRelatedInstallers(g)).ToArray();

             var relations = relatedToProductInstallers.Select(i => new RelatedInstaller(i, this.GetVersionRelation(installer,i))).ToArray();

            return relations;
        }

         /// <summary>
         /// GetRelation returns None whenever upgrade codes differ, so this compares versions only.
         /// Example: against an original at 2.0, version 2.1 gives NewerVersion, 2.0 gives
         /// Identical and 1.5 gives PreviousVersion.
         /// </summary>
         private InstallerRelation GetVersionRelation(IMsiInstallerInfo originalInstaller, IMsiInstallerInfo installer)
         {
             if (originalInstaller.Version < installer.Version)
             {
                 return InstallerRelation.NewerVersion;
             }
             if (originalInstaller.Version == installer.Version)
             {
                 return InstallerRelation.Identical;
             }
             return InstallerRelation.PreviousVersion;
         }
    }
}
