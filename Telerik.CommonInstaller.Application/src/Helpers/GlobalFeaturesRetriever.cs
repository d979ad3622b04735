/*
 * Reads the global features from the installer configuration once, wraps each in a GlobalFeature
 * and caches the array. The other properties filter that cached list by id, so reads after the
 * first do not touch the configuration again.
 */
using System.Collections.Generic;
using System.Linq;
using Telerik.CommonInstaller.Application.DataModel.Features;
using Telerik.CommonInstaller.DataAccess;

namespace Telerik.CommonInstaller.Application.Helpers
{
    /// <summary>
    /// The global features of the installer configuration file, read on first use. The demos,
    /// desktop shortcuts and Visual Studio integration features are known by their ids: "Demos",
    /// "DesktopShortcuts" and "Vs{year}Integration".
    /// </summary>
    public class GlobalFeaturesRetriever : IGlobalFeaturesRetriever
    {
        private const string DemosGlobalFeatureId = "Demos";
        private const string DesktopShortcutsGlobalFeatureId = "DesktopShortcuts";
        private const string VisualStudioIntegrationIdPrefix = "Vs";
        private const string VisualStudioIntegrationIdSuffix = "Integration";

        private IList<GlobalFeature> globalFeatures;

        public IEnumerable<GlobalFeature> GlobalFeatures
        {
            get
            {
                // A null cache means not loaded yet; an empty configuration gives an empty array,
                // which is cached and not reread.
                if (this.globalFeatures == null)
                {
                    this.globalFeatures = ConfigurationInfoService.Instance.InstallerInfoRepository.GlobalFeatures.Select(g => new GlobalFeature(g)).ToArray();
                }

                return this.globalFeatures;
            }
        }

        public IEnumerable<GlobalFeature> VisualStudioIntegrationGlobalFeatures
        {
            get
            {
                // Matches both ends of the id, e.g. "Vs2019Integration"; the part between is not
                // checked, so "VsIntegration" also matches. Each read builds a new array.
                return this.GlobalFeatures.Where(g => g.Id.StartsWith(VisualStudioIntegrationIdPrefix) && g.Id.EndsWith(VisualStudioIntegrationIdSuffix)).ToArray();
            }
        }

        public GlobalFeature DemosGlobalFeature
        {
            // Null when no feature has this exact, case-sensitive id; if several share it, the
            // first in configuration order wins.
            get { return this.GlobalFeatures.FirstOrDefault(g => g.Id == DemosGlobalFeatureId); }
        }

        public GlobalFeature DesktopShortcutsGlobalFeature
        {
            get { return this.GlobalFeatures.FirstOrDefault(g => g.Id == DesktopShortcutsGlobalFeatureId); }
        }
    }
}
