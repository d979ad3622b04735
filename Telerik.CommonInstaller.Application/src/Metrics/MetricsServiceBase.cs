/*
 * Wraps an analytics client so that overall timing, page timing, flow waypoints and single
 * features are recorded without a client failure reaching the caller. Each tracking call runs
 * through SafeExecute, which catches any exception and passes it to the error reporter under a
 * fixed name. The constructor enables tracking only if the machine-wide checker allows it, then
 * starts the client. CurrentPage links TrackPageStart with TrackPageStop and TrackAppStop.
 * AppStopTracked makes the final stop of the overall timing and the client happen at most once.
 */
using System;
using Telerik.CommonInstaller.DataAccess.Helpers;
using Telerik.CommonInstaller.Eqatec;

namespace Telerik.CommonInstaller.Application.Metrics
{
    public class MetricsServiceBase : IMetricsServiceBase
    {
        private readonly ICheckIsMetricsServiceActive metricsServiceActiveChecker;
        private readonly IEqatecMetricsService eqatecMetricsService;
        private readonly ITrackingConstantsBase trackingConstants;
        private readonly HandledErrorMetricsReporter metricsReporter;
        /// <summary>
        /// When the aggregate flow is null, TrackFlow records each waypoint only under the specific
        /// flow.
        /// </summary>
        private readonly string aggregateFlow;
        private readonly string specificFlow;

        /// <summary>
        /// The client is created from the settings' app key in the constructor chain, outside
        /// SafeExecute, so an exception from Create reaches the caller.
        /// </summary>
        public MetricsServiceBase(IMetricsSettings settings, ITrackingConstantsBase trackingConstants, ICheckIsMetricsServiceActive metricsServiceActiveChecker)
            : this(Eqatec.EqatecMetricsService.Create(settings.AppKey), settings, trackingConstants, metricsServiceActiveChecker, new HandledErrorMetricsReporter())
        {
        }

        public MetricsServiceBase(
            IEqatecMetricsService eqatecMetricsService,
            IMetricsSettings settings,
            ITrackingConstantsBase trackingConstants,
            ICheckIsMetricsServiceActive metricsServiceActiveChecker,
            HandledErrorMetricsReporter metricsReporter)
        {
            this.metricsServiceActiveChecker = metricsServiceActiveChecker;
            this.eqatecMetricsService = eqatecMetricsService;
            this.metricsReporter = metricsReporter;
            this.aggregateFlow = settings.AggregateFlow;
            this.specificFlow = settings.SpecificFlow;
            this.trackingConstants = trackingConstants;

            // Start runs in the constructor, so a failure to start is reported instead of failing
            // construction. The machine-wide switch applies from the start, before any choice.
            SafeExecute(() => this.SetTrackingEnabled(true));
            SafeExecute(() => EqatecMetricsService.Start());
        }

        protected IEqatecMetricsService EqatecMetricsService
        {
            get { return this.eqatecMetricsService; }
        }

        protected string CurrentPage { get; set; }

        protected bool AppStopTracked { get; set; }

        /// <summary>
        /// The checker is consulted on every call, so passing true cannot override the registry
        /// opt-out: a disabled checker gives false whatever the argument. Called directly, this
        /// method is not wrapped, so exceptions from the checker or client propagate.
        /// </summary>
        public void SetTrackingEnabled(bool enabled)
        {
            var metricsServiceActive = metricsServiceActiveChecker.CheckIsMetricsServiceActive();
            eqatecMetricsService.SetTrackingEnabled(metricsServiceActive && enabled);
        }

        public void TrackAppStart()
        {
            SafeExecute(() => eqatecMetricsService.TrackFeatureStart(this.trackingConstants.OverallProcessFeatureTiming));
        }

        public void TrackAppStop()
        {
            SafeExecute(() =>
            {
                // TrackPageStop clears CurrentPage, so a second TrackAppStop does not stop the
                // same page again. Its own SafeExecute means a page-stop failure is reported and
                // the app stop still proceeds.
                if (!string.IsNullOrEmpty(this.CurrentPage))
                {
                    TrackPageStop(this.CurrentPage);
                }

                // The flag is set only after Stop returns. If TrackFeatureStop or Stop throws, it
                // stays false and a later call tries again.
                if (!this.AppStopTracked)
                {
                    eqatecMetricsService.TrackFeatureStop(this.trackingConstants.OverallProcessFeatureTiming);
                    eqatecMetricsService.Stop();
                    this.AppStopTracked = true;
                }
            });
        }

        public void TrackPageStart(string page)
        {
            SafeExecute(() =>
            {
                eqatecMetricsService.TrackFeatureStart(string.Format(this.trackingConstants.PageTimingFormatString, page));
                // CurrentPage is recorded only after the start call succeeds. Start and stop build
                // the same name from the format string, so a stop matches a start only when given
                // the same page.
                CurrentPage = page;
            });
        }

        public virtual void TrackPageStop(string page)
        {
            SafeExecute(() =>
            {
                eqatecMetricsService.TrackFeatureStop(string.Format(this.trackingConstants.PageTimingFormatString, page));
                // CurrentPage is cleared whichever page is passed, not only when it matches the
                // current one.
                CurrentPage = null;
            });
        }

        public void TrackFlow(string waypoint)
        {
            // Each flow gets its own SafeExecute, so a failure on the aggregate flow does not skip
            // the specific flow.
            if (this.aggregateFlow != null)
            {
                SafeExecute(() => eqatecMetricsService.TrackFlow(this.aggregateFlow, waypoint));
            }

            SafeExecute(() => eqatecMetricsService.TrackFlow(this.specificFlow, waypoint));
        }

        public void TrackAuthenticationLogin()
        {
            SafeExecute(() => eqatecMetricsService.TrackFeature(this.trackingConstants.AuthenticationLogin));
        }

        public void TrackAuthenticationRegistration()
        {
            SafeExecute(() => eqatecMetricsService.TrackFeature(this.trackingConstants.AuthenticationRegistration));
        }

        /// <summary>
        /// Swallows every exception from the action after handing it to the reporter's ReportAsync,
        /// so callers never see tracking failures.
        /// </summary>
        protected void SafeExecute(Action action)
        {
            try
            {
                action();
            }
            catch (Exception exc)
            {
                metricsReporter.ReportAsync(exc, "MetricsServiceInteractionError");
            }
        }
    }
}
