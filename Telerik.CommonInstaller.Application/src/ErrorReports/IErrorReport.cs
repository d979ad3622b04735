namespace Telerik.CommonInstaller.Application.ErrorReports
{
    /// <summary>
    /// An error report the user can preview and send.
    /// </summary>
    public interface IErrorReport
    {
        string GetSubject();

        string GetFormattedReport();

        string GetLogFileContent();
    }
}
