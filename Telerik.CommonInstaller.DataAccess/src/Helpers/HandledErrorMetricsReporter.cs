using System;
using System.Collections.Generic;
using Telerik.CommonInstaller.DataAccess.Exceptions;

namespace Telerik.CommonInstaller.DataAccess.Helpers
{
    /// <summary>
    /// Reports an error that the program handled as a metric named by its category, with the
    /// failing URL and the innermost exception message.
    /// </summary>
    public class HandledErrorMetricsReporter
    {
        private readonly ProductVersionServiceWrapper trackingService;

        /// <summary>
        /// Reports through ProductVersionServiceWrapper.Instance, read when a report is made.
        /// </summary>
        public HandledErrorMetricsReporter()
        {
        }

        public HandledErrorMetricsReporter(ProductVersionServiceWrapper trackingService)
        {
            this.trackingService = trackingService;
        }

        private ProductVersionServiceWrapper TrackingService
        {
            get
            {
                return this.trackingService ?? ProductVersionServiceWrapper.Instance;
            }
        }

        public void Report(Exception e, string errorCategory)
        {
            this.TrackingService.ReportMetrics(errorCategory, GetPayload(e));
        }

        public void ReportAsync(Exception e, string errorCategory)
        {
            this.TrackingService.ReportMetricsAsync(errorCategory, GetPayload(e));
        }

        private static IDictionary<string, object> GetPayload(Exception e)
        {
            return new Dictionary<string, object>
            {
                { "URL", new UrlRetriever().GetUrl(e) },
                { "Exception", MetricsHelper.GetInnerMostExceptionMessage(e) }
            };
        }
    }
}
