/*
 * Runs the sign-in page, where the user either logs in or registers a new account before
 * installing. Proceed decides which form to act on: a non-empty login form always wins, and
 * registration runs only when the login form is empty. The login or registration call runs on a
 * background thread, and its result is handled back on the dispatcher given to the constructor.
 * While a call is in flight, SetBusyState marks the page and both forms busy and disables the
 * command. Success navigates to Install, while failure writes an error onto the form and clears
 * busy.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Telerik.CommonInstaller.Application;
using Telerik.CommonInstaller.Application.Services;
using Telerik.CommonInstaller.InstallerUIBase.Helpers;
using Telerik.CommonInstaller.InstallerUIBase.Navigation;
using Telerik.CommonInstaller.InstallerUIBase.ViewModels;
using Telerik.CommonInstaller.Logging;
using Telerik.CommonInstaller.WebInstaller.Navigation;

namespace Telerik.CommonInstaller.WebInstaller.ViewModels
{
    public class AuthenticationPageViewModel : NavigationPageViewModel
    {
        /// <summary>
        /// Put into the password box when a remembered hash exists, so the login form counts as
        /// filled in; the real password is never read here.
        /// </summary>
        private const string FakePassword = "**********";
        private readonly RegistrationFormViewModel registrationFormViewModel;
        private readonly LoginFormViewModel loginFormViewModel;
        private readonly DelegateCommand proceedCommand;
        private bool busy;
        /// <summary>
        /// Combined with busy in UpdateProceedCommandStatus, so the command stays disabled while
        /// the page is navigating as well as while a request runs.
        /// </summary>
        private bool navigationPending;

        public AuthenticationPageViewModel(System.Windows.Threading.Dispatcher mainDispatcher)
        {
            this.MainDispatcher = mainDispatcher;

            registrationFormViewModel = CreateRegistrationFormViewModel();
            loginFormViewModel = CreateLoginFormViewModel();

            // Both forms share one handler, which re-evaluates which form shows validation
            // whenever either one becomes empty or non-empty.
            registrationFormViewModel.IsEmptyChanged += Form_IsEmptyChanged;
            loginFormViewModel.IsEmptyChanged += Form_IsEmptyChanged;

            proceedCommand = new DelegateCommand(Proceed);

            // Runs after the IsEmptyChanged subscriptions, so any change event raised by filling
            // the login form from stored data is already handled.
            TryLoadRememberedCredentials();
        }        
    
        public virtual ICommand ProceedCommand
        {
            get { return proceedCommand; }
        }

        public virtual RegistrationFormViewModel RegistrationForm
        {
            get { return registrationFormViewModel; }
        }

        public LoginFormViewModel LoginForm
        {
            get { return loginFormViewModel; }
        }

        public bool Busy
        {
            get
            {
                return busy;
            }

            set
            {
                if (busy == value)
                {
                    return;
                }

                busy = value;
                RaisePropertyChanged("Busy");
            }
        }

        protected System.Windows.Threading.Dispatcher MainDispatcher { get; private set; }

        /// <summary>
        /// Keeps a local copy of the flag because UpdateProceedCommandStatus needs it together with
        /// Busy to compute CanExecute.
        /// </summary>
        public override void SetNavigationPending(bool navigationPending)
        {
            base.SetNavigationPending(navigationPending);
            this.navigationPending = navigationPending;
            UpdateProceedCommandStatus();
        }

        protected virtual void PerformRegistration(string firstName, string lastName, string company, string country, string email)
        {
            this.SetBusyState(true);
            
            // The delegate is started with BeginInvoke, so the service call runs on a thread-pool
            // thread and the UI thread stays responsive.
            Func<Application.Services.OperationResult> registerAction = () => AuthenticationService.Instance.RegisterNewUser(firstName, lastName, company, country, email);

            AsyncCallback callback = result =>
            {
                // The async callback runs on the pool thread, so the result is marshalled to the
                // main dispatcher before any form or navigation state is touched.
                this.MainDispatcher.Invoke(new Action(() =>
                {
                    // EndInvoke returns the call's result and rethrows any exception the service
                    // threw, here on the UI thread.
                    var registerResult = registerAction.EndInvoke(result);

                    if (registerResult.OperationSuccessful == false)
                    {
                        RegistrationForm.ErrorSummary = registerResult.DisplayMessage;
                        // On success, busy is left set, so the command stays disabled while
                        // navigation takes over.
                        SetBusyState(false);
                    }
                    else if (registerResult.OperationSuccessful == true)
                    {
                        NavigateOnRegistrationSuccessful();
                    }
                }));
            };

            registerAction.BeginInvoke(callback, null);
        }

        protected virtual void NavigateOnRegistrationSuccessful()
        {
            this.Navigate(new NavigationEventArgs(NavigationAction.Install));
        }

        protected virtual void PerformLogin(string email, string password, bool rememberCredentials, bool useRemembered)
        {
            this.SetBusyState(true);

            // Any result other than InvalidCredentials or Successful clears busy and shows a
            // general error.
            Func<AuthenticationResult> loginAction = () => AuthenticationService.Instance.Login(email, password, rememberCredentials, useRemembered);

            AsyncCallback callback = result =>
            {
                this.MainDispatcher.Invoke(new Action(() =>
                {
                    // Same pattern as registration: collect the result on the UI thread, then
                    // branch on it.
                    var authenticationResult = loginAction.EndInvoke(result);

                    switch (authenticationResult)
                    {
                        case AuthenticationResult.InvalidCredentials:
                            LoginForm.Error = "The email or password you entered is incorrect";                            
                            this.SetBusyState(false);
                            break;
                        case AuthenticationResult.Successful:
                            this.NavigateOnLoginSuccessful();
                            break;
                        default:
                            LoginForm.Error = "Sign in could not be completed. Please try again.";
                            this.SetBusyState(false);
                            break;
                    }
                }));
            };

            loginAction.BeginInvoke(callback, null);
        }

        protected virtual void NavigateOnLoginSuccessful()
        {
            this.Navigate(new NavigationEventArgs(NavigationAction.Install));
        }

        protected virtual void TryLoadRememberedCredentials()
        {
            // Null means nothing is stored, so the form is left blank.
            var loginCredential = LoadRememberedCredential();
            if (loginCredential == null)
            {
                return;
            }

            LoginForm.Email = loginCredential.Email;
            // A stored email without a hash fills only the email box; the user must still type a
            // password.
            if (!loginCredential.IsHashRemembered)
            {
                return;
            }

            LoginForm.RememberCredentials = true;
            LoginForm.Password = FakePassword;
            // This flag is later passed to PerformLogin as useRemembered.
            LoginForm.AreCredentialsRemembered = true;
        }

        protected virtual Application.Helpers.LoginCredential LoadRememberedCredential()
        {
            var credentials = AuthenticationService.Instance.LoadLoginData();
            return credentials;
        }

        protected virtual RegistrationFormViewModel CreateRegistrationFormViewModel()
        {
            return new RegistrationFormViewModel(false);
        }

        protected virtual LoginFormViewModel CreateLoginFormViewModel()
        {
            return new LoginFormViewModel();
        }

        protected virtual void RegisterNewUser()
        {
            // An empty last name is sent as a single space, so the service always receives a
            // non-empty value.
            var lastName = string.IsNullOrEmpty(RegistrationForm.LastName) ? " " : RegistrationForm.LastName;
            this.PerformRegistration(RegistrationForm.FirstName, lastName, RegistrationForm.Company, RegistrationForm.Country, RegistrationForm.Email);
        }

        protected void SetBusyState(bool busy)
        {
            // Mirrors the busy state onto both forms and then recomputes the command.
            Busy = busy;
            LoginForm.Busy = busy;
            RegistrationForm.Busy = busy;
            UpdateProceedCommandStatus();
        }

        private void Proceed(object obj)
        {
            // Errors from the previous attempt are cleared first, so only messages from this
            // attempt remain.
            LoginForm.Error = string.Empty;
            RegistrationForm.ErrorSummary = string.Empty;
            
            LoginForm.ForceValidation();
            RegistrationForm.ForceValidation();

            // A non-empty login form always takes this path. The early return means registration
            // is never tried while login fields hold text, even when the login form has errors.
            if (!loginFormViewModel.IsEmpty)
            {
                if (!LoginForm.ContainsErrors)
                {
                    this.PerformLogin(LoginForm.Email, LoginForm.Password, LoginForm.RememberCredentials, LoginForm.AreCredentialsRemembered);
                }

                return;
            }

            // With both forms empty, nothing is sent, and the only feedback comes from the forced
            // validation above.
            if (!registrationFormViewModel.IsEmpty && !registrationFormViewModel.ContainsErrors)
            {
                this.RegisterNewUser();
            }
        }

        private void UpdateProceedCommandStatus()
        {
            this.proceedCommand.CanExecute = !Busy && !navigationPending;
        }

        private void Form_IsEmptyChanged(object sender, EventArgs e)
        {
            // Validation is shown only on the form the user is filling in, with login checked
            // first. When both forms are empty, both show their validation.
            if (!loginFormViewModel.IsEmpty)
            {
                loginFormViewModel.ShouldPushValidationToUI = true;
                registrationFormViewModel.ShouldPushValidationToUI = false;
            }
            else if (!registrationFormViewModel.IsEmpty)
            {
                loginFormViewModel.ShouldPushValidationToUI = false;
                registrationFormViewModel.ShouldPushValidationToUI = true;
            }
            else
            {
                loginFormViewModel.ShouldPushValidationToUI = true;
                registrationFormViewModel.ShouldPushValidationToUI = true;
            }
        }
    }
}
