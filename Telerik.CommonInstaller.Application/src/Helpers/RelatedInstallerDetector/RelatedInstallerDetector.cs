/*
 * Finds installations sharing an MSI installer's upgrade code and tags each with its relation to
 * that installer. The detector helper comes from a virtual factory called in the constructor. An
 * override therefore runs before a subclass's own constructor body and cannot rely on fields that
 * body sets.
 */
using System.Collections.Generic;
using System.Linq;
using Telerik.CommonInstaller.Detection;
using Telerik.CommonInstaller.DataModels.Interfaces;

namespace Telerik.CommonInstaller.Application.Helpers.RelatedInstallerDetector
{
    public class RelatedInstallerDetector
    {
        private readonly InstallationDetectorHelper helper;

        public RelatedInstallerDetector()
        {
            this.helper = CreateInstallationDetector();
        }

        public virtual IList<RelatedInstaller> GetRelatedInstallations(IMsiInstallerInfo installer)
        {
            var relatedInstallers = this.helper.GetRelatedInstallers(installer.UpgradeCode);
            // ToArray evaluates every relation immediately, producing one RelatedInstaller per
            // detected installation.
            return relatedInstallers.Select(p => new RelatedInstaller(p, installer.GetRelation(p))).ToArray();
        }

        protected virtual InstallationDetectorHelper CreateInstallationDetector()
        {
            return new InstallationDetectorHelper();
        }
    }
}
