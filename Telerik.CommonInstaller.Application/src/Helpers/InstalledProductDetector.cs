/*
 * Filters the product versions given at construction down to those whose install info reports the
 * Installed state. Each call re-queries that state and returns a new array.
 */
using Telerik.CommonInstaller.Application.DataModel;

namespace Telerik.CommonInstaller.Application.Helpers
{
    using System.Collections.Generic;
    using System.Linq;
    using Telerik.CommonInstaller.Detection;

    public class InstalledProductDetector
    {
        private readonly IEnumerable<ProductVersion> productVersions;

        internal InstalledProductDetector(IEnumerable<ProductVersion> productVersions)
        {
            this.productVersions = productVersions;
        }

        public virtual IList<ProductVersion> GetInstalledVersions()
        {
            return productVersions.Where(p => p.InstallInfo.GetInstallationState() == InstallationState.Installed).ToArray();
        }
    }
}
