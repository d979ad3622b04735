namespace Telerik.CommonInstaller.DataAccess.Events
{
    /// <summary>
    /// A tracking event; its log type names it in the posted envelope.
    /// </summary>
    public interface ILogEvent
    {
        string GetLogType();
    }
}
