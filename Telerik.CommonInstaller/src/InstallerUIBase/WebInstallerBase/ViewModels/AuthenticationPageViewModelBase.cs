namespace Telerik.CommonInstaller.InstallerUIBase.WebInstallerBase.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Input;
    using System.Windows.Threading;
    using Telerik.CommonInstaller.Application.DataModel;
    using Telerik.CommonInstaller.Application.Helpers;
    using Telerik.CommonInstaller.Application.Services;
    using Telerik.CommonInstaller.DataAccess;
    using Telerik.CommonInstaller.DataModels;
    using Telerik.CommonInstaller.InstallerUIBase.Helpers;
    using Telerik.CommonInstaller.InstallerUIBase.ViewModels;
    using Telerik.CommonInstaller.InstallerUIBase.WebInstallerBase.Navigation;
    using Telerik.CommonInstaller.SystemWrappers;

    /// <summary>
    /// This is the ViewModel for the Authentication Page, that contains the login and registration forms.
    /// </summary>
    /// <remarks>
    /// NOTE TO INHERITORS:
    /// Inheritors could add additional Authentication-related functionalities by overriding the OnRegistrationSuccessful 
    /// and OnLoginSuccessful methods, but should take special care to call the base logic from the 
    /// corresponding override.
    /// </remarks>
    public abstract class AuthenticationPageViewModelBase : ForwardBackwardNavigationPageViewModel
    {
        /// <summary>
        /// Shown in the password box in place of a remembered password, so the real password never
        /// reaches the form. When AreCredentialsRemembered is set, login passes useRemembered so
        /// the service can use the stored credential.
        /// </summary>
        private const string FakePassword = "**********";

        /// <summary>
        /// Key in ProductCollection.AdditionalInfo whose value lists the optional registration
        /// fields, separated by semicolons or line breaks.
        /// </summary>
        private const string RegistrationFieldsKey = "RegistrationFields";

        private readonly RegistrationFormViewModel registrationFormViewModel;

        private readonly LoginFormViewModel loginFormViewModel;

        private readonly DelegateCommand switchAuthenticationFormView;

        private readonly ProductCollection productCollection;

        /// <summary>
        /// Set while a navigation is in progress. It disables both navigation commands, just as
        /// Busy does.
        /// </summary>
        private bool navigationPending;

        private LoginCredential credential;

        /// <summary>
        /// Indicates whether the registration form is the currently shown view.
        /// </summary>
        private bool registrationViewIsSelected;

        /// <summary>
        /// The view model of the currently shown form.
        /// </summary>
        private ViewModelBase currentAuthenticationViewViewModel;

        /// <summary>
        /// Initializes a new instance of the AuthenticationPageViewModelBase class.
        /// </summary>
        /// <param name="mainDispatcher">
        /// The main dispatcher.
        /// </param>
        /// <param name="productCollection">
        /// The product collection.
        /// </param>
        public AuthenticationPageViewModelBase(Dispatcher mainDispatcher, ProductCollection productCollection) 
            : base(new NavigationEventArgs(NavigationAction.Option), new NavigationEventArgs(NavigationAction.Install))
        {
            // MainDispatcher must be set before any login or registration starts, because their
            // completion callbacks marshal back through it.
            this.MainDispatcher = mainDispatcher;
            this.productCollection = productCollection;
            this.registrationFormViewModel = this.CreateRegistrationFormViewModel();
            // The command parameter is expected to be "RegistrationView" or "LoginView". Any other
            // value leaves the current form unchanged.
            this.switchAuthenticationFormView = new DelegateCommand(x => this.ChangeAuthenticationView(x));
            this.loginFormViewModel = this.CreateLoginFormViewModel();

            // Runs from the constructor, so overrides of the virtual members it uses run before
            // any derived constructor body.
            this.TryLoadRememberedCredentials();
        }

        /// <summary>
        /// Gets the delegate command that changes the view between login and registration.
        /// </summary>
        public ICommand SwitchAuthenticationFormView
        {
            get
            {
                return this.switchAuthenticationFormView;
            }
        }

        /// <summary>
        /// Gets the view model controlling the registration form.
        /// </summary>
        public virtual RegistrationFormViewModel RegistrationForm
        {
            get
            {
                return this.registrationFormViewModel;
            }
        }

        /// <summary>
        /// Gets the view model controlling the login form.
        /// </summary>
        public LoginFormViewModel LoginForm
        {
            get
            {
                return this.loginFormViewModel;
            }
        }

        /// <summary>
        /// Gets or sets the currently shown form as a separate view model, bound to the content of the authentication page.
        /// </summary>
        public ViewModelBase CurrentAuthenticationViewViewModel
        {
            get
            {
                return this.currentAuthenticationViewViewModel;
            }

            set
            {
                if (this.currentAuthenticationViewViewModel == value)
                {
                    return;
                }

                this.currentAuthenticationViewViewModel = value;
                this.RaisePropertyChanged("CurrentAuthenticationViewViewModel");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the currently shown view is the registration form.
        /// </summary>
        public bool RegistrationViewIsSelected
        {
            get
            {
                return this.registrationViewIsSelected;
            }

            set
            {
                if (this.registrationViewIsSelected == value)
                {
                    return;
                }

                this.registrationViewIsSelected = value;
                this.RaisePropertyChanged("RegistrationViewIsSelected");
            }
        }

        /// <summary>
        /// Gets a value indicating whether credentials were loaded.
        /// </summary>
        public bool AreCredentialsLoaded
        {
            get { return this.credential != null && !string.IsNullOrEmpty(this.credential.Email); }
        }

        /// <summary>
        /// Gets a value indicating whether the Remember me checkbox should be displayed.
        /// </summary>
        public virtual bool SupportsRememberMe
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Chooses the authentication form to make visible and executes base action.
        /// </summary>
        public override void OnNavigated()
        {
            // The form is picked each time the page is shown. With a loaded email the login form
            // is shown, otherwise the registration form.
            this.SelectAuthenticationForm();
            base.OnNavigated();
        }

        /// <summary>
        /// Stores the pending state and changes the state of the commands, depending on whether 
        /// there is an authentication action in progress or not.
        /// </summary>
        /// <param name="navigationPending">True if there is an authentication action in progress.</param>
        public override void SetNavigationPending(bool navigationPending)
        {
            this.navigationPending = navigationPending;
            this.UpdateCommandStates();
        }

        /// <summary>
        /// Performs the registration of new user.
        /// </summary>
        protected virtual void RegisterNewUser()
        {
            this.PerformRegistration(this.RegistrationForm.FirstNameField.Value,
                this.RegistrationForm.LastNameField.Value,
                this.RegistrationForm.CompanyField.Value,
                this.RegistrationForm.CountryField.Value,
                this.RegistrationForm.EmailField.Value,
                this.RegistrationForm.PhoneField.Value);
        }

        /// <summary>
        /// Performs the registration of new user.
        /// </summary>
        /// <param name="firstName">The new user first name.</param>
        /// <param name="lastName">The new user last name.</param>
        /// <param name="company">The new user company.</param>
        /// <param name="country">The new user country.</param>
        /// <param name="email">The new user email.</param>
        /// <param name="phone">The new user phone.</param>
        protected virtual void PerformRegistration(string firstName, string lastName, string company, string country, string email, string phone)
        {
            this.SetBusyState(true);
            // The country is sent to the service as an id looked up from the display value, not as
            // the text the user entered.
            var countryId = CountryService.GetCountryId(country);
            // No password comes from the form. A generated one is passed in, together with the
            // collection's activation email template.
            Func<OperationResult> registerAction = () => AuthenticationService.Instance.RegisterNewUserWithPhone(
                firstName,
                lastName,
                company,
                countryId,
                email,
                phone,
                productCollection.ActivationEmailTemplate,
                PasswordHelper.GeneratePassword());

            // The service call runs on a thread-pool thread. Its callback is invoked on the UI
            // dispatcher, because it touches bound properties. EndInvoke must be called on that
            // same delegate to get the result or rethrow its exception.
            registerAction.BeginInvoke((result) => this.MainDispatcher.Invoke(() =>
            {
                var registrationResult = registerAction.EndInvoke(result);
                if (!registrationResult.OperationSuccessful)
                {
                    this.RegistrationForm.Error = registrationResult.DisplayMessage;
                    // Busy is cleared only on failure. On success the page stays busy while it
                    // navigates away.
                    this.SetBusyState(false);
                    return;
                }

                this.OnRegistrationSuccessful();
            }), null);
        }

        /// <summary>
        /// Performs the login action with the specified parameters.
        /// </summary>
        /// <param name="email">The user email.</param>
        /// <param name="password">The user password.</param>
        /// <param name="rememberCredentials">Indicates whether the the user want to remember his credentials.</param>
        /// <param name="useRemembered">Indicates whether the the user want to use already remembered credentials.</param>
        protected virtual void PerformLogin(string email, string password, bool rememberCredentials, bool useRemembered)
        {
            this.SetBusyState(true);

            Func<AuthenticationResult> loginAction = () => AuthenticationService.Instance.Login(email, password, rememberCredentials, useRemembered);

            loginAction.BeginInvoke((result) => this.MainDispatcher.Invoke(() =>
            {
                var loginResult = loginAction.EndInvoke(result);
                // Only two results are handled. Any other result leaves the page busy with no
                // error shown.
                switch (loginResult)
                {
                    case AuthenticationResult.Success:
                        this.OnLoginSuccessful();
                        break;
                    case AuthenticationResult.Failure:
                        this.LoginForm.Error = "The email or password you entered is incorrect";
                        this.SetBusyState(false);
                        break;
                }
            }), null);
        }

        /// <summary>
        /// Performs the logic when login is successful.
        /// </summary>
        protected virtual void OnLoginSuccessful()
        {
            this.NavigateToNextStep();
        }

        /// <summary>
        /// Performs the logic when registration is successful.
        /// </summary>
        protected virtual void OnRegistrationSuccessful()
        {
            this.NavigateToNextStep();
        }

        /// <summary>
        /// Tries to load the remembered credentials into the login form.
        /// </summary>
        protected virtual void TryLoadRememberedCredentials()
        {
            this.credential = this.GetRememberedCredential();
            if (this.credential == null)
            {
                return;
            }

            this.LoginForm.EmailField.Value = this.credential.Email;

            // Without a remembered hash, only the email is prefilled and the user must type the
            // password.
            if (!this.credential.IsHashRemembered)
            {
                return;
            }

            // When SupportsRememberMe is false, a remembered hash is ignored and the password
            // stays empty.
            if (this.SupportsRememberMe)
            {
                this.LoginForm.RememberCredentials = true;
                this.LoginForm.PasswordField.Value = FakePassword;
                this.LoginForm.AreCredentialsRemembered = true;
            }
        }

        /// <summary>
        /// Gets the remembered login credential.
        /// </summary>
        /// <returns>
        /// The remembered login credential.
        /// </returns>
        protected virtual LoginCredential GetRememberedCredential()
        {
            return AuthenticationService.Instance.LoadLoginData();
        }

        /// <summary>
        /// Returns an instance of the registration form view model.
        /// </summary>
        /// <returns>An instance of the registration form view model.</returns>
        protected virtual RegistrationFormViewModel CreateRegistrationFormViewModel()
        {
            var optionalFields = this.GetRegistrationFormFieldsList();
            return new RegistrationFormViewModel(true, optionalFields);
        }

        /// <summary>
        /// Returns an instance of the login form view model.
        /// </summary>
        /// <returns>An instance of the login form view model.</returns>
        protected virtual LoginFormViewModel CreateLoginFormViewModel()
        {
            return new LoginFormViewModel(true);
        }

        /// <summary>
        /// The set busy state.
        /// </summary>
        /// <param name="busy">
        /// The busy state.
        /// </param>
        protected void SetBusyState(bool busy)
        {
            // Busy is pushed to the page and both forms, then command states are refreshed, so
            // both navigation commands turn off while a request runs.
            this.Busy = busy;
            this.LoginForm.Busy = busy;
            this.RegistrationForm.Busy = busy;
            this.UpdateCommandStates();
        }

        /// <inheritdoc />
        protected override void GoToNextStep(object param)
        {
            this.TryProceedToNextStep();
        }

        /// <inheritdoc />
        protected override void NavigateBack(object param)
        {
            this.NavigateToPreviousStep();
        }

        /// <inheritdoc />
        protected override bool GetNavigateToNextStepCanExecuteState()
        {
            // Both conditions are needed: Busy covers a login or registration in flight, and
            // navigationPending covers a page change in flight.
            return !this.Busy && !this.navigationPending;
        }

        /// <inheritdoc />
        protected override bool GetNavigateBackCanExecuteState()
        {
            return !this.Busy && !this.navigationPending;
        }

        protected IList<string> GetRegistrationFormFieldsList()
        {
            // With no entry under the key, the result is an empty list, not null.
            var optionalFieldsContained = this.productCollection.AdditionalInfo.ContainsKey(RegistrationFieldsKey);
            var optionalFields = new string[0];
            if (optionalFieldsContained)
            {
                var optionalFieldsString = this.productCollection.AdditionalInfo[RegistrationFieldsKey];
                // For example, "Phone; Company\r\n" splits into "Phone" and "Company".
                // RemoveEmptyEntries drops the empty pieces that consecutive separators produce.
                optionalFields = optionalFieldsString.Split(new[] { ';', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                for (var i = 0; i < optionalFields.Length; i++)
                {
                    optionalFields[i] = optionalFields[i].Trim();
                }
            }

            return optionalFields;
        }

        private void TryProceedToNextStep()
        {
            if (this.RegistrationViewIsSelected)
            {
                // The earlier server error is cleared before validating, so a stale message does
                // not count toward ContainsErrors or stay on screen.
                this.RegistrationForm.Error = string.Empty;
                this.RegistrationForm.ForceValidation();
                if (!this.RegistrationForm.ContainsErrors)
                {
                    this.RegisterNewUser();
                }
            }
            else
            {
                this.LoginForm.Error = string.Empty;
                this.LoginForm.ForceValidation();
                if (!this.LoginForm.ContainsErrors)
                {
                    this.PerformLogin(
                        this.LoginForm.EmailField.Value,
                        this.LoginForm.PasswordField.Value,
                        this.LoginForm.RememberCredentials,
                        this.LoginForm.AreCredentialsRemembered);
                }
            }
        }

        private void SelectAuthenticationForm()
        {
            if (this.AreCredentialsLoaded)
            {
                this.ChangeAuthenticationView("LoginView");
            }
            else
            {
                this.ChangeAuthenticationView("RegistrationView");
            }
        }

        private void ChangeAuthenticationView(object obj)
        {
            // A non-string parameter becomes null and matches neither branch.
            var state = obj as string;
            if (state == "RegistrationView")
            {
                this.CurrentAuthenticationViewViewModel = this.RegistrationForm;
                this.RegistrationViewIsSelected = true;
            }
            else if (state == "LoginView")
            {
                this.CurrentAuthenticationViewViewModel = this.LoginForm;
                this.RegistrationViewIsSelected = false;
            }
        }
    }
}
