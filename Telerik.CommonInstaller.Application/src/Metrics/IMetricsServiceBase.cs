namespace Telerik.CommonInstaller.Application.Metrics
{
    /// <summary>
    /// The usage metrics every installer reports: application and page timings, flow and sign-in.
    /// </summary>
    public interface IMetricsServiceBase
    {
        void SetTrackingEnabled(bool enabled);

        void TrackAppStart();

        void TrackAppStop();

        void TrackPageStart(string page);

        void TrackPageStop(string page);

        void TrackFlow(string waypoint);

        void TrackAuthenticationLogin();

        void TrackAuthenticationRegistration();
    }
}
