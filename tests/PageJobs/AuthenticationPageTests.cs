using Telerik.CommonInstaller.Application.Services;
using Telerik.CommonInstaller.Tests.ApplicationJobs;
using Telerik.CommonInstaller.Tests.DataAccess;
using Telerik.CommonInstaller.WebInstaller.ViewModels;
using Xunit;

namespace Telerik.CommonInstaller.Tests.PageJobs
{
    /// <summary>
    /// The authentication page. Its sign-in, registration and resend complete through
    /// Dispatcher.Invoke(Action), which Mono's WindowsBase lacks; those service calls run in the
    /// ApplicationJobs sign-in tests.
    /// </summary>
    [Collection(ServiceStubCollection.Name)]
    public class AuthenticationPageTests : IClassFixture<JobsCatalogue>
    {
        public AuthenticationPageTests(ServiceStubFixture services, JobsCatalogue catalogue)
        {
            catalogue.Use(services);
        }

        [Fact]
        public void AnEmptyEmailIsRefusedAndARememberedSignInFillsTheLoginFormOnTheNextStart()
        {
            var first = new Pages(JobsCatalogue.CollectionCode).Repository.GetViewModel<WebInstallerAuthenticationPageViewModel>();
            first.OnNavigated();
            bool registrationFirst = first.RegistrationViewIsSelected;
            first.GoToNextStepCommand.Execute(null);
            first.SwitchAuthenticationFormView.Execute("LoginView");
            first.GoToNextStepCommand.Execute(null);

            Assert.True(registrationFirst);
            Assert.Equal("Highlighted fields are required", first.RegistrationForm.Error);
            Assert.Equal("Highlighted fields are required", first.LoginForm.Error);
            Assert.Equal("Email is required", first.LoginForm.EmailField.Error.Trim());
            Assert.False(first.Busy);

            // The page's sign-in call, with its form's Remember me.
            AuthenticationService.Instance.Login(JobsCatalogue.UserEmail, JobsCatalogue.UserPassword, first.LoginForm.RememberCredentials, first.LoginForm.AreCredentialsRemembered);
            var next = new Pages(JobsCatalogue.CollectionCode).Repository.GetViewModel<WebInstallerAuthenticationPageViewModel>();
            next.OnNavigated();

            Assert.Equal(new object[] { JobsCatalogue.UserEmail, "**********", true, false },
                new object[] { next.LoginForm.EmailField.Value, next.LoginForm.PasswordField.Value, next.LoginForm.AreCredentialsRemembered, next.RegistrationViewIsSelected });
        }
    }
}
