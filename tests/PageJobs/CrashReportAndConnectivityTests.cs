using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.CommonInstaller.Application.ErrorReports.Application;
using Telerik.CommonInstaller.Application.Exceptions;
using Telerik.CommonInstaller.Application.Services;
using Telerik.CommonInstaller.DataAccess;
using Telerik.CommonInstaller.DataAccess.Exceptions;
using Telerik.CommonInstaller.InstallerUIBase.Dialogs.ViewModels;
using Telerik.CommonInstaller.Tests.DataAccess;
using Xunit;

namespace Telerik.CommonInstaller.Tests.PageJobs
{
    /// <summary>
    /// The application's error paths: the crash report dialog's view model, and a connectivity
    /// problem reaching the handler that ApplicationBase attaches (ApplicationBase itself is a WPF
    /// Application, so its handler's dialog is the test's answer).
    /// </summary>
    [Collection(ServiceStubCollection.Name)]
    public class CrashReportAndConnectivityTests
    {
        private readonly ServiceStubFixture services;

        public CrashReportAndConnectivityTests(ServiceStubFixture services)
        {
            this.services = services;
        }

        [Fact]
        public void CrashReportIsSentWithAValidEmailAndRefusedWithAnInvalidOne()
        {
            ProgramVersion.Use();
            string marker = Guid.NewGuid().ToString("N");
            var dialog = new TestDialogs();
            var viewModel = new ApplicationErrorReporterViewModel(new ApplicationCrashErrorInfo(new InvalidOperationException(marker), "WebInstaller"), dialog);
            SessionService.Instance.StartSession(ServiceStubFixture.CollectionCode);
            AuthenticationService.Instance.CurrentUserCredential = null;

            viewModel.Email = "not an e-mail";
            viewModel.SendReportCommand.Execute(null);
            Assert.True(viewModel.EmailValidationError);
            Assert.Equal("Email is not valid", viewModel["Email"]);
            Assert.False(dialog.Closed);

            viewModel.Email = "crash@example.com";
            viewModel.SendReportCommand.Execute(null);
            Assert.False(viewModel.EmailValidationError);
            Assert.True(dialog.Closed);
            var report = this.services.Records("Error").Single(r => ((string)r["Report"] ?? string.Empty).Contains(marker));
            Assert.Equal("ApplicationFailureUserSubmitted", (string)report["Type"]);
            Assert.Equal("crash@example.com", (string)report["Email"]);
            Assert.True(SessionService.Instance.IsSessionEnded);
        }

        [Fact]
        public void AWebExceptionReachesTheApplicationHandlerAndARetryAnswerRepeatsTheCall()
        {
            var raised = new List<ErrorEventArgs>();
            bool stopped = true;
            using (var handler = CommunicationExceptionHandler.CreateDefault())
            {
                handler.WebExceptionOccurred += (sender, e) =>
                {
                    // ApplicationBase shows the connectivity dialog with this text; the user
                    // brings the connection back and answers Retry.
                    Assert.Same(handler, sender);
                    raised.Add(e);
                    this.services.Server.Start();
                    stopped = false;
                    e.ShouldRetry = true;
                    e.Handled = true;
                };
                this.services.Server.Stop();
                try
                {
                    var collection = ProductVersionServiceWrapper.Instance.GetInstallerCollectionNew(ServiceStubFixture.CollectionCode);

                    Assert.Equal(ServiceStubFixture.CollectionCode, collection.Code);
                    var error = Assert.IsType<ConnectivityException>(Assert.Single(raised).Exception);
                    Assert.Equal("http://127.0.0.1:8733/oauth/token", new ErrorMessageFactory().GetUrl(error));
                    Assert.False(string.IsNullOrEmpty(new ErrorMessageFactory().GetShortDescription(error)));
                }
                finally
                {
                    if (stopped)
                    {
                        this.services.Server.Start();
                    }
                }
            }
        }
    }
}
