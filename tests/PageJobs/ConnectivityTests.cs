using System.Collections.Generic;
using Telerik.CommonInstaller.Application.Exceptions;
using Telerik.CommonInstaller.DataAccess;
using Telerik.CommonInstaller.DataAccess.Exceptions;
using Telerik.CommonInstaller.Tests.DataAccess;
using Xunit;

namespace Telerik.CommonInstaller.Tests.PageJobs
{
    /// <summary>
    /// A connectivity problem reaching the handler that ApplicationBase attaches (ApplicationBase
    /// itself is a WPF Application, so its handler's dialog is the test's answer).
    /// </summary>
    [Collection(ServiceStubCollection.Name)]
    public class ConnectivityTests
    {
        private readonly ServiceStubFixture services;

        public ConnectivityTests(ServiceStubFixture services)
        {
            this.services = services;
        }

        [Fact]
        public void AWebExceptionReachesTheApplicationHandlerAndARetryAnswerRepeatsTheCall()
        {
            var raised = new List<ErrorEventArgs>();
            // The server is stopped before the call, so this starts true. The finally block
            // restarts the server only if the handler has not, so the other tests in the
            // collection always find it running.
            bool stopped = true;
            using (var handler = CommunicationExceptionHandler.CreateDefault())
            {
                handler.WebExceptionOccurred += (sender, e) =>
                {
                    // ApplicationBase shows the connectivity dialog with this text; the user
                    // brings the connection back and answers Retry.
                    Assert.Same(handler, sender);
                    raised.Add(e);
                    // The server is restarted before Retry is answered, so the repeated call can
                    // succeed.
                    this.services.Server.Start();
                    stopped = false;
                    // Both flags are set. The collection asserted below can only come back if the
                    // wrapper repeats the call after this answer.
                    e.ShouldRetry = true;
                    e.Handled = true;
                };
                // With the server stopped, the first request fails as a connectivity error.
                this.services.Server.Stop();
                try
                {
                    var collection = ProductVersionServiceWrapper.Instance.GetInstallerCollectionNew(ServiceStubFixture.CollectionCode);

                    Assert.Equal(ServiceStubFixture.CollectionCode, collection.Code);
                    // Single: the handler ran once, so the repeated call went through without
                    // another error.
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
