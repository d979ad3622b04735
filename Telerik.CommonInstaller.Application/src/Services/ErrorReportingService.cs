using System.Collections.Generic;
using Telerik.CommonInstaller.Application.ErrorReports;
using Telerik.CommonInstaller.Application.ErrorReports.ProductInstallation;
using Telerik.CommonInstaller.DataAccess;

namespace Telerik.CommonInstaller.Application.Services
{
    /// <summary>
    /// Sends the report of an application error that the user chose to submit, with the e-mail
    /// they gave or, when signed in, their account name.
    /// </summary>
    public class ErrorReportingService
    {
        private static readonly ErrorReportingService instance = new ErrorReportingService();

        public static ErrorReportingService Instance
        {
            get { return instance; }
        }

        public void SendErrorReport(IApplicationCrashErrorInfo errorInfo, string email)
        {
            var payload = new Dictionary<string, object>
            {
                { "Subject", errorInfo.GetSubject() },
                { "Report", errorInfo.GetFormattedReport() },
                { "Email", email }
            };

            ProductVersionServiceWrapper.Instance.ReportError(ErrorTextHelper.ApplicationFailureType, payload);
        }

        public void SendAuthenticatedErrorReport(IApplicationCrashErrorInfo errorInfo)
        {
            var credential = AuthenticationService.Instance.CurrentUserCredential;
            this.SendErrorReport(errorInfo, credential == null ? null : credential.Name);
        }
    }
}
