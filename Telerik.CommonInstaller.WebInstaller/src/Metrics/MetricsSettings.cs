/*
 * Supplies the analytics configuration for the trial installer: a fixed app key and flow names.
 * The specific flow is suffixed with the collection code given to the constructor, so code DEV
 * yields TrialInstaller_DEV.
 */
using Telerik.CommonInstaller.Application.Metrics;

namespace Telerik.CommonInstaller.WebInstaller.Metrics
{
    public class MetricsSettings : IMetricsSettings
    {
        private readonly string collectionCode;
        private ITrackingConstantsBase trackingConstants;

        public MetricsSettings(string collectionCode)
        {
            this.collectionCode = collectionCode;
        }

        public string AppKey
        {
            get
            {
                return "YOUR_ANALYTICS_APP_KEY";
            }
        }

        public string AggregateFlow
        {
            get
            {
                return "TrialInstaller";
            }
        }

        public string SpecificFlow
        {
            get
            {
                // A null collection code yields just TrialInstaller_, because string concatenation
                // treats null as empty.
                return "TrialInstaller_" + this.collectionCode;
            }
        }

        public ITrackingConstantsBase TrackingConstants
        {
            get
            {
                // Created on the first read; later reads return the same instance.
                if (this.trackingConstants == null)
                {
                    this.trackingConstants = new TrackingConstants();
                }

                return this.trackingConstants;
            }
        }
    }
}
