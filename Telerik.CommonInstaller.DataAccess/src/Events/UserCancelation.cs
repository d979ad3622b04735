/*
 * Telemetry event that records the step, by name and number, at which the user cancelled, logged
 * under the UserCancelation type.
 */
namespace Telerik.CommonInstaller.DataAccess.Events
{
    public class UserCancelation : ILogEvent
    {
        public UserCancelation(string stepName, int stepNumber)
        {
            StepName = stepName;
            StepNumber = stepNumber;
        }

        public string StepName { get; private set; }
        public int StepNumber { get; private set; }

        public string GetLogType()
        {
            return "UserCancelation";
        }
    }
}
