/*
 * Supplies names for metric tracking: overall process timing, a per-page timing format string, and
 * login and registration events.
 */
namespace Telerik.CommonInstaller.Application.Metrics
{
    public interface ITrackingConstantsBase
    {
        string OverallProcessFeatureTiming { get; }

        string PageTimingFormatString { get; }

        string AuthenticationLogin { get; }

        string AuthenticationRegistration { get; }
    }
}
