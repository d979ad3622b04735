namespace Telerik.CommonInstaller.Application.ErrorReports.ProductInstallation
{
    /// <summary>
    /// The error of a failed product action: a troubleshooting guide and a report to send.
    /// </summary>
    public interface IProductInstallationErrorInfo : IErrorTroubleshootingGuide, IErrorReport
    {
    }
}
