/*
 * Telemetry event that records a time value for one installer step, identified by step name and
 * number. VisitNumber separates repeated visits to the same step, and the unit of Time is set by
 * the caller.
 */
namespace Telerik.CommonInstaller.DataAccess.Events
{
    public class StepTiming : ILogEvent
    {
        public StepTiming(string stepName, int stepNumber, int visitNumber, double time)
        {
            StepName = stepName;
            StepNumber = stepNumber;
            VisitNumber = visitNumber;
            Time = time;
        }

        public string StepName { get; private set; }
        public int StepNumber { get; private set; }
        public int VisitNumber { get; private set; }
        public double Time { get; private set; }
        
        public string GetLogType()
        {
            return "StepTiming";
        }
    }
}
