using System.Collections.Generic;
using Telerik.CommonInstaller.Application.DataModel.Features;

namespace Telerik.CommonInstaller.Application.Helpers
{
    /// <summary>
    /// The features shared by products, and the well-known ones among them.
    /// </summary>
    public interface IGlobalFeaturesRetriever
    {
        IEnumerable<GlobalFeature> GlobalFeatures { get; }

        IEnumerable<GlobalFeature> VisualStudioIntegrationGlobalFeatures { get; }

        GlobalFeature DemosGlobalFeature { get; }

        GlobalFeature DesktopShortcutsGlobalFeature { get; }
    }
}
