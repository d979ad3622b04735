/*
 * Drives the shared AuthenticationService singleton through sign-in, restart, pending-account and
 * registration cases against the catalogue that JobsCatalogue is given for each test. It checks
 * the results, the remembered login data and the records the server writes. The current user and
 * token live on the singleton, so these tests rely on their collection running one test at a time.
 */
using System;
using System.Linq;
using Telerik.CommonInstaller.Application.Helpers;
using Telerik.CommonInstaller.Application.Services;
using Telerik.CommonInstaller.DataAccess;
using Telerik.CommonInstaller.DataModels;
using Telerik.CommonInstaller.Tests.DataAccess;
using Xunit;

namespace Telerik.CommonInstaller.Tests.ApplicationJobs
{
    /// <summary>
    /// Signing in and registering through AuthenticationService, as the authentication page does.
    /// </summary>
    [Collection(ServiceStubCollection.Name)]
    public class SignInJobTests : IClassFixture<JobsCatalogue>
    {
        private readonly AuthenticationService authentication = AuthenticationService.Instance;

        public SignInJobTests(ServiceStubFixture services, JobsCatalogue catalogue)
        {
            catalogue.Use(services);
        }

        [Fact]
        public void AUserSignsInRememberedOrNotAndTheNextStartSignsInFromTheRememberedData()
        {
            // The wrong password must fail first. In the next calls, false for the third argument
            // leaves only the email remembered and true leaves a remembered hash, as the
            // assertions on emailOnly and rememberedData show.
            var wrongPassword = this.authentication.Login(JobsCatalogue.UserEmail, "wrong-password", true, false);
            var notRemembered = this.authentication.Login(JobsCatalogue.UserEmail, JobsCatalogue.UserPassword, false, false);
            LoginCredential emailOnly = this.authentication.LoadLoginData();
            var remembered = this.authentication.Login(JobsCatalogue.UserEmail, JobsCatalogue.UserPassword, true, false);
            string token = this.authentication.CurrentAccessToken.AccessToken;

            // The next start: nothing in memory, the page loads the remembered data and signs in with it.
            this.authentication.CurrentUserCredential = null;
            // Clearing the credential, the token and the downloads service's token leaves nothing
            // in memory. The next sign-in must therefore come from the data that LoadLoginData
            // returns.
            this.authentication.CurrentAccessToken = null;
            ProductVersionServiceWrapper.Instance.DownloadsService.SetUserAccessToken(new AccessTokenResponse());
            LoginCredential rememberedData = this.authentication.LoadLoginData();
            // The password text here is not the user's password. The sign-in is expected to
            // succeed anyway because IsHashRemembered is true and is passed as the last argument.
            var restarted = this.authentication.Login(rememberedData.Email, "remembered", true, rememberedData.IsHashRemembered);

            Assert.Equal(new[] { AuthenticationResult.Failure, AuthenticationResult.Success, AuthenticationResult.Success, AuthenticationResult.Success }, new[] { wrongPassword, notRemembered, remembered, restarted });
            Assert.Equal(new object[] { JobsCatalogue.UserEmail, false }, new object[] { emailOnly.Email, emailOnly.IsHashRemembered });
            Assert.Equal(new object[] { JobsCatalogue.UserEmail, true }, new object[] { rememberedData.Email, rememberedData.IsHashRemembered });
            // The restarted sign-in must give the downloads service the same access token that the
            // remembered sign-in received.
            Assert.Equal(token, ProductVersionServiceWrapper.Instance.DownloadsService.GetUserAccessToken().AccessToken);
            Assert.Equal(JobsCatalogue.UserEmail, this.authentication.CurrentUserEmail);
        }

        [Fact]
        public void APendingAccountIsRecognisedAndItsActivationEmailIsSentAgain()
        {
            bool pending = this.authentication.CheckIsClientPending(JobsCatalogue.PendingEmail);
            OperationResult resent = this.authentication.ResendRegistrationEmail(JobsCatalogue.PendingEmail);

            Assert.True(pending);
            Assert.False(this.authentication.CheckIsClientPending(JobsCatalogue.UserEmail));
            Assert.True(resent.OperationSuccessful);
            // The resend is expected to leave an ActivationEmail record for the pending address
            // with its Resent flag set.
            Assert.Contains(JobsCatalogue.Records("ActivationEmail"), r => (string)r["Email"] == JobsCatalogue.PendingEmail && (bool)r["Resent"]);
        }

        [Fact]
        public void ANewUserRegistersOnceAndIsRememberedForTheNextStart()
        {
            // A fresh address for each run keeps this registration from colliding with one made
            // earlier on the same shared server.
            string email = "new-" + Guid.NewGuid().ToString("N") + "@jobs.example";

            OperationResult registered = this.authentication.RegisterNewUserWithPhone("Nina", "New", "Example", 1, email, "555", "JobsActivation", "new-password");
            OperationResult again = this.authentication.RegisterNewUserWithPhone("Nina", "New", "Example", 1, email, "555", "JobsActivation", "new-password");

            Assert.True(registered.OperationSuccessful);
            Assert.Equal(new object[] { false, "A user with the specified email already exists" }, new object[] { again.OperationSuccessful, again.DisplayMessage });
            Assert.True(this.authentication.IsRegistrationDataRemembered);
            Assert.Equal(email, this.authentication.CurrentUserEmail);
            Assert.True(this.authentication.CheckIsClientPending(email));
            // Single also shows that the rejected second registration sent no further activation
            // email, and that the recorded template is the one passed in.
            Assert.Equal("JobsActivation", (string)JobsCatalogue.Records("ActivationEmail").Single(r => (string)r["Email"] == email)["Template"]);
        }
    }
}
