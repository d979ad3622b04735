using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Telerik.CommonInstaller.DataAccess;
using Telerik.CommonInstaller.DataAccess.Exceptions;
using Telerik.CommonInstaller.DataModels;
using Telerik.WebSite.Data;
using Telerik.WebSite.DataContracts;
using Xunit;

namespace Telerik.CommonInstaller.Tests.DataAccess
{
    /// <summary>
    /// The jobs of 004's ProductVersionServiceWrapper against the stand-in web services.
    /// </summary>
    [Collection(ServiceStubCollection.Name)]
    public class ProductVersionServiceWrapperTests
    {
        private const string CollectionCode = ServiceStubFixture.CollectionCode;
        private readonly ServiceStubFixture services;
        private readonly ProductVersionServiceWrapper wrapper;

        public ProductVersionServiceWrapperTests(ServiceStubFixture services)
        {
            this.services = services;
            this.wrapper = ProductVersionServiceWrapper.Instance;
        }

        [Fact]
        public void SessionStartsAndEnds()
        {
            Guid sessionId = Guid.NewGuid();
            Guid machineGuid = Guid.NewGuid();

            this.wrapper.StartApplicationSession(sessionId, CollectionCode, machineGuid);
            DownloadsInstallerInfo info = this.wrapper.GetInstallerCollectionNew(CollectionCode);
            this.wrapper.LogSessionStartAsync(sessionId, info, machineGuid, "thumbprint");
            this.wrapper.EndApplicationSession(InstallerEndReasonType.Success);
            this.wrapper.LogSessionEnd("Successful");

            Assert.Equal(7, this.wrapper.InstallerCollectionId);
            Assert.Contains(this.services.Records("LogSessionStart"), r => (Guid)r["SessionGuid"] == sessionId && (Guid)r["MachineGuid"] == machineGuid && (string)r["CollectionCode"] == CollectionCode);
            Assert.Contains(this.services.Records("LogSessionEnd"), r => (Guid)r["SessionGuid"] == sessionId && (string)r["EndReason"] == "Success");
            var start = this.services.WaitForRecord("TrackingEvent", r => (string)r["Type"] == "SessionStart" && (Guid)r["SessionId"] == sessionId);
            var product = start["Data"]["InstallerConfiguration"]["Items"].Single();
            Assert.Equal("TOOLKIT", (string)product["ProductCode"]);
            Assert.Null(product["AdditionalInfo"]);
            Assert.Contains(this.services.Records("TrackingEvent"), r => (string)r["Type"] == "SessionEnd" && (Guid)r["SessionId"] == sessionId && (string)r["Data"]["Status"] == "Successful");
        }

        [Fact]
        public void CollectionAndPublicReleasesComeBack()
        {
            var legacyCollection = this.wrapper.GetInstallerCollection(CollectionCode);
            DownloadsInstallerInfo info = this.wrapper.GetInstallerCollectionNew(CollectionCode);
            Release release = this.wrapper.GetPublicDownloads(new[] { "TOOLKIT" }).Single();
            DownloadFile file = release.Files.Single();
            string location = this.wrapper.GetFileLocation(new DownloadOptionFile { Hash = file.Hash, Name = file.Name, FileId = file.Id, ReleaseId = release.ReleaseId });

            Assert.Equal("Data Access Collection", legacyCollection.CollectionPublicName);
            Assert.Equal("TOOLKIT", legacyCollection.Products.Single().ProductCode);
            Assert.Equal(new[] { "TOOLKIT" }, info.Items.Select(p => p.ProductCode));
            Assert.Equal("Trial", release.DownloadType);
            Assert.Equal("Toolkit_Trial.msi", file.Name);
            using (var client = new WebClient())
            {
                Assert.Equal("trial package", client.DownloadString(location));
            }

            Assert.True(this.wrapper.CanAccessAmazon);
        }

        [Fact]
        public void LicensedReleasesComeOnlyToAUserLicensedForThem()
        {
            this.wrapper.SetCurrentUser("plain@example.com", "plain-password");
            Release[] unlicensed = this.wrapper.GetPurchasedDownloads(new[] { "TOOLKIT" });
            this.wrapper.SetCurrentUser("licensed@example.com", "licensed-password");
            Release[] licensed = this.wrapper.GetPurchasedDownloads(new[] { "TOOLKIT" });

            Assert.Empty(unlicensed);
            Assert.Equal("Toolkit_Dev.msi", licensed.Single().Files.Single().Name);
        }

        [Fact]
        public void UserSignsInAndAWrongPasswordIsRefused()
        {
            UserCredential user = this.wrapper.GetUserCredential(new UserCredential { Name = "licensed@example.com", Password = "licensed-password" });
            UserCredential refused = this.wrapper.GetUserCredential(new UserCredential { Name = "licensed@example.com", Password = "wrong-password" });
            this.wrapper.SetCurrentUser("licensed@example.com", "licensed-password");
            AccessTokenResponse token = this.wrapper.DownloadsService.GetUserAccessToken();

            Assert.Equal("licensed@example.com", user.Name);
            Assert.True(user.IsRemembered);
            Assert.Equal(string.Empty, user.Password);
            Assert.Null(refused);
            Assert.False(string.IsNullOrEmpty(token.AccessToken));
            Assert.True(this.wrapper.CheckIsRefreshTokenValid(token.RefreshToken));
            Assert.False(this.wrapper.CheckIsRefreshTokenValid("unknown-refresh-token"));
        }

        [Fact]
        public void NewUserRegistersOnceAndIsPendingUntilActivated()
        {
            string email = "new-" + Guid.NewGuid().ToString("N") + "@example.com";
            var user = new UserInfo { Email = email, Password = "new-password", FirstName = "Nina", LastName = "New", Company = "Example", Country = 1, Phone = "555", ActivationEmailTemplateName = "Activation" };

            Assert.Equal(SignupStatus.Success, this.wrapper.SignUp(user));
            Assert.Equal(SignupStatus.Conflict, this.wrapper.SignUp(user));
            Assert.True(this.wrapper.CheckIsClientPending(email));
            this.wrapper.ResendRegistrationEmail(email);

            Assert.Equal(new[] { false, true }, this.services.Records("ActivationEmail").Where(r => (string)r["Email"] == email).Select(r => (bool)r["Resent"]));
        }

        [Fact]
        public void TrackingEventsAndMetricsArriveDecompressed()
        {
            string marker = Guid.NewGuid().ToString("N");

            this.wrapper.LogUserCancelation(marker, 2);
            this.wrapper.LogFinalAction(marker);
            this.wrapper.ReportMetrics("RememberCredentials", new Dictionary<string, object> { { "Marker", marker } });
            this.wrapper.ReportError("InstallationFailure", new Dictionary<string, object> { { "Marker", marker } });

            Assert.Contains(this.services.Records("TrackingEvent"), r => (string)r["Type"] == "UserCancelation" && (string)r["Data"]["StepName"] == marker);
            this.services.WaitForRecord("TrackingEvent", r => (string)r["Type"] == "FinalAction" && r["Data"].ToString().Contains(marker));
            Assert.Contains(this.services.Records("Metric"), r => (string)r["Type"] == "RememberCredentials" && (string)r["Marker"] == marker);
            Assert.Contains(this.services.Records("Error"), r => (string)r["Type"] == "InstallationFailure" && (string)r["Marker"] == marker);
        }

        [Fact]
        public void WithTheServerStoppedACallEndsInTheConnectivityErrorAfterRetries()
        {
            var raised = new List<ErrorEventArgs>();
            EventHandler<ErrorEventArgs> handler = (sender, e) =>
            {
                raised.Add(e);
                e.ShouldRetry = raised.Count == 1;
            };
            this.wrapper.WebExceptionOccurred += handler;
            this.services.Server.Stop();
            try
            {
                var error = Assert.Throws<ConnectivityException>(() => this.wrapper.GetInstallerCollection(CollectionCode));

                Assert.Equal(2, raised.Count);
                Assert.All(raised, e => Assert.IsType<ConnectivityException>(e.Exception));
                Assert.Contains("Retry attempts count: 1", error.Message);
                Assert.Equal("http://127.0.0.1:8733/ProductVersionService.svc", error.Url);
            }
            finally
            {
                this.wrapper.WebExceptionOccurred -= handler;
                this.services.Server.Start();
            }
        }
    }
}
