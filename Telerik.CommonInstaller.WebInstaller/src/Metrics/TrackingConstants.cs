/*
 * Holds the fixed feature names and the composite format templates that name analytics events. The
 * metrics service fills the numbered placeholders with string.Format, so arguments must follow the
 * placeholder numbering. Every property returns a literal, so each read gives the same text.
 */
namespace Telerik.CommonInstaller.WebInstaller.Metrics
{
    internal class TrackingConstants : ITrackingConstants
    {
        public string OverallProcessFeatureTiming
        {
            get
            {
                return "OverallProcess";
            }
        }

        public string PageTimingFormatString
        {
            get
            {
                return "PageTiming_{0}";
            }
        }

        public string UsingCollectionFormatString
        {
            get
            {
                return "UsingCollection.{0}";
            }
        }

        public string RecommendedProductInstalledFormatString
        {
            get
            {
                // Slot 0 is the product code and slot 1 the installed flag, for example
                // RecommendedProductInstalled_P.True.
                return "RecommendedProductInstalled_{0}.{1}";
            }
        }

        public string CollectionDefaultProductInstalled
        {
            get
            {
                // The name lacks the FormatString suffix, but the metrics service uses it as a
                // two-slot template like the one above.
                return "CollectionDefaultProductInstalled_{0}.{1}";
            }
        }

        public string ProductInstallationFormatString
        {
            get
            {
                return "ProductInstallations.{0}";
            }
        }

        public string InstallControlPanelOptionDefaultValueChangedFormatString
        {
            get
            {
                return "InstallControlPanelOptionDefaultValue_Changed.{0}";
            }
        }

        public string QuickStartLinkOptionValueFormatString
        {
            get
            {
                return "QuickStartLinkOptionValue.{0}";
            }
        }

        public string FeatureSelectionChangedFormatString
        {
            get
            {
                return "FeatureSelection_Changed.{0}";
            }
        }

        public string FeatureSelectionAnyDemosSelectedFormatString
        {
            get
            {
                return "FeatureSelection_AnyDemosSelected.{0}";
            }
        }

        public string FeatureSelectionProductDemosSelected
        {
            get
            {
                return "FeatureSelection_ProductDemosSelected_{0}.{1}";
            }
        }

        public string FeatureSelectionAnyVSIntegrationSelectedFormatString
        {
            get
            {
                // The VS version sits inside the name, so 2019 with false gives
                // FeatureSelection_AnyVS2019Selected.False. The metrics service also fills slot 1
                // with Unavailable.
                return "FeatureSelection_AnyVS{0}Selected.{1}";
            }
        }

        public string FeatureSelectionProductVSIntegrationSelectedFormatString
        {
            get
            {
                // Three slots: VS version, product code, then True, False or Unavailable.
                return "FeatureSelection_ProductVS{0}Selected_{1}.{2}";
            }
        }

        public string AuthenticationLogin
        {
            get
            {
                return "Authentication.Login";
            }
        }

        public string AuthenticationRegistration
        {
            get
            {
                return "Authentication.Registration";
            }
        }

        public string AuthenticationSkipped
        {
            get
            {
                // A plain feature name with no placeholders, which the metrics service sends
                // unformatted.
                return "Authentication.Skipped";
            }
        }
    }
}
