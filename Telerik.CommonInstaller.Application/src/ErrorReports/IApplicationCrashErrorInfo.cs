namespace Telerik.CommonInstaller.Application.ErrorReports
{
    /// <summary>
    /// The report of an unhandled application error.
    /// </summary>
    public interface IApplicationCrashErrorInfo
    {
        string ShortDescription { get; }

        string Details { get; }

        string GetSubject();

        string GetFormattedReport();
    }
}
