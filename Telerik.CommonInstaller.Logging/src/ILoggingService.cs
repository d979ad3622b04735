/*
 * Contract for writing informational messages and errors to a log.
 */
namespace Telerik.CommonInstaller.Logging
{
    public interface ILoggingService
    {
        void LogMessage(string message);

        void LogError(string errorMessage);
    }
}
