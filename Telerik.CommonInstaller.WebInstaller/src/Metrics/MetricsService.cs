/*
 * Reports installer usage events as analytics features. Each public method formats one of the
 * tracking constants' templates with its arguments and sends the resulting name through
 * TrackFeature, inside the base class's SafeExecute. Booleans are formatted through ToString, so
 * they appear as True or False in the names. The Unavailable variants reuse the Selected templates
 * and put a literal in the value slot.
 */
using Telerik.CommonInstaller.Application.Metrics;
using Telerik.CommonInstaller.DataAccess.Helpers;
using Telerik.CommonInstaller.Eqatec;

namespace Telerik.CommonInstaller.WebInstaller.Metrics
{
    public class MetricsService : MetricsServiceBase, IMetricsService
    {
        /// <summary>
        /// The same object also goes to the base class; it is kept here so these methods can read
        /// its format strings directly.
        /// </summary>
        private readonly ITrackingConstants trackingConstants;

        public MetricsService(IMetricsSettings settings, ITrackingConstants trackingConstants, ICheckIsMetricsServiceActive metricsServiceActiveChecker)
            : base(settings, trackingConstants, metricsServiceActiveChecker)
        {
            this.trackingConstants = trackingConstants;
        }

        /// <summary>
        /// Takes the analytics service and the handled-error reporter explicitly and hands them to
        /// the base together with the other dependencies.
        /// </summary>
        internal MetricsService(IEqatecMetricsService eqatecMetricsService, IMetricsSettings settings, ITrackingConstants trackingConstants, ICheckIsMetricsServiceActive metricsServiceActiveChecker, HandledErrorMetricsReporter metricsReporter)
            : base(eqatecMetricsService, settings, trackingConstants, metricsServiceActiveChecker, metricsReporter)
        {
            this.trackingConstants = trackingConstants;
        }

        public void TrackCollection(string collectionCode)
        {
            this.SafeExecute(() =>
                        {
                            // With the TrackingConstants templates, collection code DEV gives
                            // UsingCollection.DEV.
                            this.EqatecMetricsService.TrackFeature(string.Format(this.trackingConstants.UsingCollectionFormatString, collectionCode));
                        });
        }

        public void TrackRecommendedProductInstalled(string productCode, bool installed)
        {
            this.SafeExecute(() =>
                        {
                            // The bool is passed straight to string.Format and prints as True or
                            // False, so product P with true gives
                            // RecommendedProductInstalled_P.True.
                            this.EqatecMetricsService.TrackFeature(string.Format(this.trackingConstants.RecommendedProductInstalledFormatString, productCode, installed));
                        });
        }
        public void TrackCollectionDefaultProductInstalled(string productCode, bool installed)
        {
            this.SafeExecute(() =>
                        {
                            // This property has no FormatString suffix in its name, but it is
                            // still a two-slot template: product code, then flag.
                            this.EqatecMetricsService.TrackFeature(string.Format(this.trackingConstants.CollectionDefaultProductInstalled, productCode, installed));
                        });
        }

        public void TrackProductInstallation(string productCode)
        {
            this.SafeExecute(() =>
                        {
                            this.EqatecMetricsService.TrackFeature(string.Format(this.trackingConstants.ProductInstallationFormatString, productCode));
                        });
        }

        public void TrackInstallControlPanelOptionDefaultValueChanged(bool defaultValueChanged)
        {
            this.SafeExecute(() =>
                        {
                            // The flag goes in as its ToString text, True or False.
                            this.EqatecMetricsService.TrackFeature(string.Format(this.trackingConstants.InstallControlPanelOptionDefaultValueChangedFormatString, defaultValueChanged.ToString()));
                        });
        }

        public void TrackQuickStartLinkOptionValue(bool value)
        {
            this.SafeExecute(() =>
                        {
                            this.EqatecMetricsService.TrackFeature(string.Format(this.trackingConstants.QuickStartLinkOptionValueFormatString, value.ToString()));
                        });
        }

        public void TrackFeatureSelectionChanged(bool selectionChanged)
        {
            this.SafeExecute(() =>
                        {
                            this.EqatecMetricsService.TrackFeature(string.Format(this.trackingConstants.FeatureSelectionChangedFormatString, selectionChanged.ToString()));
                        });
        }

        public void TrackFeatureSelectionAnyDemosSelected(bool anyDemosSelected)
        {
            this.SafeExecute(() =>
            {
                this.EqatecMetricsService.TrackFeature(string.Format(this.trackingConstants.FeatureSelectionAnyDemosSelectedFormatString, anyDemosSelected.ToString()));
            });
        }

        public void TrackFeatureSelectionProductDemosSelected(string productCode, bool anyDemosSelected)
        {
            this.SafeExecute(() =>
            {
                // Two slots: the product code, then the flag as True or False.
                this.EqatecMetricsService.TrackFeature(string.Format(this.trackingConstants.FeatureSelectionProductDemosSelected, productCode, anyDemosSelected.ToString()));
            });
        }

        public void TrackFeatureSelectionAnyVSIntegrationSelected(string visualStudioVersion, bool anyVSIntegrationSelected)
        {
            this.SafeExecute(() =>
            {
                // VS version 2019 with true gives FeatureSelection_AnyVS2019Selected.True.
                this.EqatecMetricsService.TrackFeature(string.Format(this.trackingConstants.FeatureSelectionAnyVSIntegrationSelectedFormatString, visualStudioVersion, anyVSIntegrationSelected.ToString()));
            });
        }

        public void TrackFeatureSelectionAnyVSIntegrationUnavailable(string visualStudioVersion)
        {
            this.SafeExecute(() =>
            {
                // Reuses the Selected template with the literal Unavailable in the value slot,
                // giving for example FeatureSelection_AnyVS2019Selected.Unavailable.
                this.EqatecMetricsService.TrackFeature(string.Format(this.trackingConstants.FeatureSelectionAnyVSIntegrationSelectedFormatString, visualStudioVersion, "Unavailable"));
            });
        }

        public void TrackFeatureSelectionProductVSIntegrationSelected(string visualStudioVersion, string productCode, bool visualStudioIntegrationSelected)
        {
            this.SafeExecute(() =>
            {
                this.EqatecMetricsService.TrackFeature(string.Format(this.trackingConstants.FeatureSelectionProductVSIntegrationSelectedFormatString, visualStudioVersion, productCode, visualStudioIntegrationSelected.ToString()));
            });
        }

        public void TrackFeatureSelectionProductVSIntegrationUnavailable(string visualStudioVersion, string productCode)
        {
            this.SafeExecute(() =>
            {
                // Works like the any-VS case: the per-product Selected template, with Unavailable
                // as its third value.
                this.EqatecMetricsService.TrackFeature(string.Format(this.trackingConstants.FeatureSelectionProductVSIntegrationSelectedFormatString, visualStudioVersion, productCode, "Unavailable"));
            });
        }

        public void TrackAuthenticationSkipped()
        {
            this.SafeExecute(() =>
                {
                    // The only event here that is sent as a fixed name, with no formatting.
                    this.EqatecMetricsService.TrackFeature(this.trackingConstants.AuthenticationSkipped);
                });
        }
    }
}
