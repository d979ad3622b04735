/*
 * Declares metric-tracking operations on top of a base metrics contract. They cover collections,
 * product installs, installer options, feature selection per product and per Visual Studio
 * version, and skipped authentication. Most take a product code, a Visual Studio version string or
 * a flag, and the implementation decides how each event is recorded.
 */
using Telerik.CommonInstaller.Application.Metrics;

namespace Telerik.CommonInstaller.WebInstaller.Metrics
{
    public interface IMetricsService : IMetricsServiceBase
    {
        void TrackCollection(string collectionCode);

        void TrackRecommendedProductInstalled(string productCode, bool installed);

        void TrackCollectionDefaultProductInstalled(string productCode, bool installed);

        void TrackProductInstallation(string productCode);

        void TrackInstallControlPanelOptionDefaultValueChanged(bool defaultValueChanged);

        void TrackQuickStartLinkOptionValue(bool value);

        void TrackFeatureSelectionChanged(bool defaultSelectionChanged);

        void TrackFeatureSelectionAnyDemosSelected(bool anyDemosSelected);

        void TrackFeatureSelectionProductDemosSelected(string productCode, bool anyDemosSelected);

        void TrackFeatureSelectionAnyVSIntegrationSelected(string visualStudioVersion, bool anyVSIntegrationSelected);

        void TrackFeatureSelectionAnyVSIntegrationUnavailable(string visualStudioVersion);

        void TrackFeatureSelectionProductVSIntegrationSelected(string visualStudioVersion, string productCode, bool vsIntegrationSelected);

        void TrackFeatureSelectionProductVSIntegrationUnavailable(string visualStudioVersion, string productCode);

        /// <summary>
        /// The navigation controller calls this when the options page raises the
        /// skip-authentication action.
        /// </summary>
        void TrackAuthenticationSkipped();
    }
}
