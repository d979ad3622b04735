/*
 * Lists schedule trigger kinds, daily, weekly and monthly, with explicit values 0 to 2.
 */
namespace Telerik.CommonInstaller.Application.Scheduling
{
    public enum TriggerType
    {
        Daily = 0,
        Weekly = 1,
        Monthly = 2
    }
}
