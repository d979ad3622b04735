/*
 * Contract for handing off a finished report text for delivery.
 */
namespace Telerik.CommonInstaller.Logging
{
    public interface IReportingService
    {
        void SendReport(string report);
    }
}
