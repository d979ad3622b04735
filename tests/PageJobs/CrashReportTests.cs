using System;
using System.Linq;
using Telerik.CommonInstaller.Application.ErrorReports.Application;
using Telerik.CommonInstaller.Application.Services;
using Telerik.CommonInstaller.InstallerUIBase.Dialogs.ViewModels;
using Telerik.CommonInstaller.Tests.ApplicationJobs;
using Telerik.CommonInstaller.Tests.DataAccess;
using Xunit;

namespace Telerik.CommonInstaller.Tests.PageJobs
{
    /// <summary>
    /// The crash report dialog's view model, as the dialog factory makes it for an unhandled error.
    /// </summary>
    [Collection(ServiceStubCollection.Name)]
    public class CrashReportTests : IClassFixture<JobsCatalogue>
    {
        public CrashReportTests(ServiceStubFixture services, JobsCatalogue catalogue)
        {
            catalogue.Use(services);
        }

        [Fact]
        public void CrashReportIsSentWithAValidEmailAndRefusedWithAnInvalidOne()
        {
            // The catalogue's records are shared, so a unique marker in the exception text picks
            // this report out from the others.
            string marker = Guid.NewGuid().ToString("N");
            var dialog = new TestDialogs();
            var viewModel = new ApplicationErrorReporterViewModel(new ApplicationCrashErrorInfo(new InvalidOperationException(marker), "WebInstaller"), dialog);
            // The authentication service is a shared instance. Its credential is cleared so a
            // login from an earlier test does not carry over.
            AuthenticationService.Instance.CurrentUserCredential = null;

            viewModel.Email = "not an e-mail";
            viewModel.SendReportCommand.Execute(null);
            Assert.True(viewModel.EmailValidationError);
            Assert.Equal("Email is not valid", viewModel["Email"]);
            // An invalid address leaves the dialog open, and no report is sent.
            Assert.False(dialog.Closed);

            viewModel.Email = "crash@example.com";
            viewModel.SendReportCommand.Execute(null);
            Assert.False(viewModel.EmailValidationError);
            Assert.True(dialog.Closed);
            var report = JobsCatalogue.Records("Error").Single(r => ((string)r["Report"] ?? string.Empty).Contains(marker));
            Assert.Equal("ApplicationFailureUserSubmitted", (string)report["Type"]);
            Assert.Equal("crash@example.com", (string)report["Email"]);
            // Sending the report also ends the session.
            Assert.True(SessionService.Instance.IsSessionEnded);
        }
    }
}
