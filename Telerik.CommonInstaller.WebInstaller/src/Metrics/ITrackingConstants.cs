/*
 * Declares the string constants used for metric tracking, extending a base set of tracking
 * constants. Most of them are named as format strings. Their subjects mirror the operations of the
 * web installer's metrics service, such as collections, product installs, installer options,
 * feature selection and skipped authentication.
 */
using Telerik.CommonInstaller.Application.Metrics;

namespace Telerik.CommonInstaller.WebInstaller.Metrics
{
    public interface ITrackingConstants : ITrackingConstantsBase
    {
        string UsingCollectionFormatString { get; }

        string RecommendedProductInstalledFormatString { get; }

        string CollectionDefaultProductInstalled { get; }

        string ProductInstallationFormatString { get; }

        string InstallControlPanelOptionDefaultValueChangedFormatString { get; }

        string QuickStartLinkOptionValueFormatString { get; }

        string FeatureSelectionChangedFormatString { get; }

        string FeatureSelectionAnyDemosSelectedFormatString { get; }

        string FeatureSelectionProductDemosSelected { get; }

        string FeatureSelectionAnyVSIntegrationSelectedFormatString { get; }

        string FeatureSelectionProductVSIntegrationSelectedFormatString { get; }

        string AuthenticationSkipped { get; }
    }
}
