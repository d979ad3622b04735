/*
 * Telemetry event that holds a single action type string, logged under the FinalAction type.
 */
namespace Telerik.CommonInstaller.DataAccess.Events
{
    public class FinalAction : ILogEvent
    {
        public FinalAction(string actionType)
        {
            ActionType = actionType;
        }

        public string ActionType { get; private set; }

        public string GetLogType()
        {
            return "FinalAction";
        }
    }
}
