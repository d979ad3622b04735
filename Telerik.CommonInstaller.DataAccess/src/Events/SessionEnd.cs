/*
 * Telemetry event that carries a final status string, logged under the SessionEnd type.
 */
namespace Telerik.CommonInstaller.DataAccess.Events
{
    public class SessionEnd : ILogEvent
    {
        public SessionEnd(string status)
        {
            Status = status;
        }

        public string Status { get; set; }

        public string GetLogType()
        {
            return "SessionEnd";
        }
    }
}
