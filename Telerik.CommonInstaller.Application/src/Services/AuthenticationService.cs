/*
 * Keeps the signed-in user's credential and access token in memory and in persisted stores, using
 * the remote product-version service wrapper for logins, sign-ups and linking of pending accounts.
 * Instance lazily creates one shared object, and the credential property raises a change event
 * whenever a different value is assigned. The remembered-login path reuses the credential and
 * token already held in memory, as LoadLoginData or LoadRegistrationData set them; otherwise a
 * password login runs. Each login then writes or clears both the hashed-key store and the token
 * store through the persister. Registration signs the user up, polls for up to about a minute
 * until the credential can be fetched, and saves it as both registration and login data.
 */
using System;
using System.Threading;

using Telerik.CommonInstaller.Application.CredentialsRepository;
using Telerik.CommonInstaller.Application.Helpers;
using Telerik.CommonInstaller.DataAccess;
using Telerik.CommonInstaller.DataAccess.Exceptions;
using Telerik.CommonInstaller.DataModels;
using Telerik.WebSite.DataContracts;

namespace Telerik.CommonInstaller.Application.Services
{
    public class AuthenticationService
    {
        /// <summary>
        /// Assigned on the first read of Instance. The protected constructors let subclasses supply
        /// other collaborators instead.
        /// </summary>
        private static AuthenticationService instance;

        private readonly IAuthenticationDataPersister authenticationDataPersister;
        private readonly ProductVersionServiceWrapper authenticationService;
        /// <summary>
        /// Null means nobody is signed in. UserCredentialsValid and CurrentUserEmail both derive
        /// from it through the property.
        /// </summary>
        private UserCredential currentUserCredential;

        protected AuthenticationService(ProductVersionServiceWrapper authenticationService)
        {
            this.authenticationService = authenticationService;
            this.authenticationDataPersister = new AuthenticationDataPersister();
        }

        protected AuthenticationService(ProductVersionServiceWrapper authenticationService, IAuthenticationDataPersister authenticationDataPersister)
        {
            this.authenticationService = authenticationService;
            this.authenticationDataPersister = authenticationDataPersister;
        }

        public event EventHandler CurrentUserCredentialChanged;

        public static AuthenticationService Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new AuthenticationService(ProductVersionServiceWrapper.Instance);
                }

                return instance;
            }
        }

        public string CurrentUserEmail
        {
            get
            {
                if (this.CurrentUserCredential == null)
                {
                    return null;
                }

                return this.CurrentUserCredential.Name;
            }
        }

        public int? CurrentUserId { get; set; }

        public bool UserCredentialsValid
        {
            get
            {
                return this.CurrentUserCredential != null;
            }
        }

        /// <summary>
        /// Reads the registration stores on every access. Besides answering, it replaces the
        /// current credential and token when both stores hold data. It clears those stores if the
        /// service rejects the stored refresh token.
        /// </summary>
        public bool IsRegistrationDataRemembered
        {
            get
            {
                LoginCredential loginCredential = this.LoadRegistrationData();
                bool isRegistrationDataRemembered = (loginCredential != null) && loginCredential.IsHashRemembered;

                return isRegistrationDataRemembered;
            }
        }

        public UserCredential CurrentUserCredential
        {
            get
            {
                return currentUserCredential;
            }

            set
            {
                // Assigning the value already held raises no event, so handlers only run on a real
                // change.
                if (currentUserCredential == value)
                {
                    return;
                }

                currentUserCredential = value;
                this.RaiseCurrentCredentialChanged();
            }
        }

        public AccessTokenResponse CurrentAccessToken { get; set; }

        /// <summary>
        /// The property is assigned whether or not the service answers, so a rejected login (null
        /// reply) also signs out whoever was current.
        /// </summary>
        public virtual AuthenticationResult Login(string user, string password)
        {
            UserCredential userCredential = new UserCredential() { Name = user, Password = password };

            this.CurrentUserCredential = this.authenticationService.GetUserCredential(userCredential);

            if (this.CurrentUserCredential == null)
            {
                return AuthenticationResult.Failure;
            }

            return AuthenticationResult.Success;
        }

        /// <summary>
        /// The remembered path ignores the password. On success with rememberCredentials, both the
        /// hashed key and the token are saved. Without rememberCredentials, only the name is kept.
        /// On failure, both stores are cleared entirely.
        /// </summary>
        public virtual AuthenticationResult Login(string user, string password, bool rememberCredentials, bool useRemembered = true)
        {
            AuthenticationResult loginResult = AuthenticationResult.Failure;
            // For example, after LoadLoginData restored a remembered user a@x with a token,
            // Login("a@x", anything, true) takes the remembered path, while a different name falls
            // back to the password.
            bool isAuthorizationHashRemembered = (this.CurrentAccessToken != null) && (this.CurrentUserCredential != null)
                && (this.CurrentUserCredential.Name == user) && this.CurrentUserCredential.IsRemembered;

            if (useRemembered && (isAuthorizationHashRemembered != false))
            {
                // Pending clients are authenticated without a credential check, while active ones
                // are re-validated against the service.
                if (this.CheckIsClientPending(user))
                {
                    loginResult = this.LoginPendingUser();
                }
                else
                {
                    loginResult = this.LoginActiveUser();
                }
            }
            else
            {
                loginResult = this.Login(user, password);

                if (loginResult == AuthenticationResult.Success)
                {
                    // The access token is requested only after the service has been given the
                    // signed-in user.
                    this.authenticationService.SetCurrentUser(user, password);
                    this.CurrentAccessToken = this.authenticationService.DownloadsService.GetUserAccessToken();
                }
            }

            if (loginResult == AuthenticationResult.Success)
            {
                if (rememberCredentials)
                {
                    // Success guarantees a non-null current credential here: the password path
                    // checked the service reply, and the remembered path checked it in the guard.
                    this.authenticationDataPersister.SaveLoginData(this.CurrentUserCredential.Name, this.CurrentUserCredential.HashedKey);
                    this.authenticationDataPersister.SaveLoginDataNew(this.CurrentAccessToken);

                }
                else
                {
                    // Only the name survives: the hashed key is dropped and the token store is
                    // emptied.
                    this.authenticationDataPersister.SaveLoginData(this.CurrentUserCredential.Name, null);
                    this.authenticationDataPersister.ClearLoginDataNew();
                }
            }
            else
            {
                this.authenticationDataPersister.ClearLoginData();
                this.authenticationDataPersister.ClearLoginDataNew();
            }

            return loginResult;
        }

        /// <summary>
        /// Reads the name before clearing, so it throws if nobody is signed in. Setting the
        /// credential to null raises CurrentUserCredentialChanged. Afterwards the login store holds
        /// just the name, with no key and no token.
        /// </summary>
        public void SignOut()
        {
            string name = this.CurrentUserCredential.Name;
            this.CurrentUserCredential = null;
            this.CurrentAccessToken = null;

            this.authenticationDataPersister.ClearLoginData();
            this.authenticationDataPersister.ClearLoginDataNew();
            this.authenticationDataPersister.SaveLoginData(name, null);
        }

        /// <summary>
        /// Returns success only when SignUp succeeds and the new account's credential can then be
        /// fetched. Other statuses map to fixed failure messages.
        /// </summary>
        public OperationResult RegisterNewUserWithPhone(string firstName, string lastName, string company, int countryId, string email, string phone, string activationEmailTemplate, string password)
        {
            UserInfo userInfo = new UserInfo()
            {
                Email = email,
                Password = password,
                FirstName = firstName,
                LastName = lastName,
                Company = company,
                Country = countryId,
                Phone = phone,
                ActivationEmailTemplateName = activationEmailTemplate
            };

            SignupStatus status = this.authenticationService.SignUp(userInfo);

            if (status == SignupStatus.Success)
            {
                UserCredential userCredential = new UserCredential()
                {
                    Name = userInfo.Email,
                    Password = userInfo.Password
                };

                // RetryFunction calls GetUserCredential up to 60 times, one second apart. This can
                // block the calling thread for about a minute before giving up with null.
                Func<UserCredential, bool> validater = result =>
                {
                    return result != null;
                };

                UserCredential user = RetryFunction(() => this.authenticationService.GetUserCredential(userCredential), validater);

                if (user == null)
                {
                    return new OperationResult("An error occurred during authentication", false);
                }

                AccessTokenResponse userAccessToken = this.authenticationService.DownloadsService.GetUserAccessToken();
                // Makes the new user current and stores the credential and token as both
                // registration and login data.
                this.SaveRegistrationData(user, userAccessToken);

                return new OperationResult(string.Empty, true);
            }
            else if (status == SignupStatus.EmailInUse)
            {
                return new OperationResult("A user with the specified email already exists", false);
            }
            else
            {
                return new OperationResult("An error occurred while signing up", false);
            }
        }

        /// <summary>
        /// Service exceptions propagate to the caller here, unlike the non-existing-client variant.
        /// Registration data is cleared only after the link call returns.
        /// </summary>
        public virtual void LinkPendingClientWithExistingClient(string pendingEmail, string existingEmail, string password)
        {
            this.authenticationService.LinkPendingClientWithExistingClient(pendingEmail, existingEmail, password);
            this.authenticationDataPersister.ClearRegistrationData();
        }

        public OperationResult LinkPendingClientWithNonExistingClient(string pendingEmail, string firstName, string lastName, string newEmail, string company, string country)
        {
            UserRegistrationResult result = null;

            // Registration data is cleared only if the link call does not throw. A
            // DataAccessException becomes a failed result carrying its message.
            try
            {
                result = this.authenticationService.LinkPendingClientWithNonExistingClient(pendingEmail, firstName, lastName, newEmail, company, country);
                this.authenticationDataPersister.ClearRegistrationData();
            }
            catch (DataAccessException exc)
            {
                return new OperationResult(exc.Message, false);
            }

            // Success requires the Success status. The service's display message is passed through
            // in both cases.
            bool pendingClientSuccessfullyLinked = result.UserRegistrationStatus == UserRegistrationStatus.Success;
            OperationResult registrationResult = new OperationResult(result.DisplayMessage, pendingClientSuccessfullyLinked);

            return registrationResult;
        }

        /// <summary>
        /// Restores a saved session, returning null unless both the credential store and the token
        /// store hold data. A stored refresh token that the service rejects wipes both stores; an
        /// empty refresh token skips that check. If the restored session is not fully remembered,
        /// the stores are cut back to the name only and re-read into memory.
        /// </summary>
        public LoginCredential LoadLoginData()
        {
            UserCredential user = this.authenticationDataPersister.ReadLoginData();
            if (user == null)
            {
                return null;
            }

            AccessTokenResponse accessToken = this.authenticationDataPersister.ReadLoginDataNew();
            if (accessToken == null)
            {
                return null;
            }

            if (!string.IsNullOrEmpty(accessToken.RefreshToken) && !this.authenticationService.CheckIsRefreshTokenValid(accessToken.RefreshToken))
            {
                this.authenticationDataPersister.ClearLoginData();
                this.authenticationDataPersister.ClearLoginDataNew();

                return null;
            }

            this.CurrentUserCredential = user;
            this.CurrentAccessToken = accessToken;
            // For instance, a credential with IsRemembered true but an empty access token gives
            // false. The token store is then cleared, and CurrentAccessToken is re-read from it.
            bool isHashRemembered = this.IsAuthorizationHashRemembered();

            if (!isHashRemembered)
            {
                this.authenticationDataPersister.SaveLoginData(user.Name, null);
                this.authenticationDataPersister.ClearLoginDataNew();

                this.CurrentUserCredential = this.authenticationDataPersister.ReadLoginData();
                this.CurrentAccessToken = this.authenticationDataPersister.ReadLoginDataNew();
            }

            // The returned flag reports the check made before any clearing.
            return new LoginCredential(user.Name, isHashRemembered);
        }

        /// <summary>
        /// Applies the same gating as LoadLoginData to the registration stores. It sets the
        /// credential and token without the remembered check and reports the credential's own
        /// IsRemembered flag.
        /// </summary>
        public LoginCredential LoadRegistrationData()
        {
            UserCredential user = this.authenticationDataPersister.ReadRegistrationData();
            if (user == null)
            {
                return null;
            }

            AccessTokenResponse accessToken = this.authenticationDataPersister.ReadRegistrationDataNew();
            if (accessToken == null)
            {
                return null;
            }

            if (!string.IsNullOrEmpty(accessToken.RefreshToken) && !this.authenticationService.CheckIsRefreshTokenValid(accessToken.RefreshToken))
            {
                this.authenticationDataPersister.ClearRegistrationData();
                this.authenticationDataPersister.ClearRegistrationDataNew();

                return null;
            }

            this.CurrentUserCredential = user;
            this.CurrentAccessToken = accessToken;
            LoginCredential registrationData = new LoginCredential(user.Name, user.IsRemembered);

            return registrationData;
        }

        public bool CheckIsClientPending(string email)
        {
            bool isClientPending = this.authenticationService.CheckIsClientPending(email);

            return isClientPending;
        }

        public AccountStatus GetClientStatus(string pendingEmail, string newEmail)
        {
            ClientStatus clientStatus = this.authenticationService.GetClientStatus(pendingEmail, newEmail);

            return clientStatus.ToAccountStatus();
        }

        public OperationResult ResendRegistrationEmail(string email)
        {
            try
            {
                this.authenticationService.ResendRegistrationEmail(email);

                return new OperationResult(string.Empty, true);
            }
            catch (DataAccessException ex)
            {
                return new OperationResult(ex.Message, false);
            }
        }

        /// <summary>
        /// True only when a credential marked remembered and a token with both non-empty access and
        /// refresh tokens are in memory.
        /// </summary>
        private bool IsAuthorizationHashRemembered()
        {
            bool success = this.CurrentUserCredential != null && this.CurrentAccessToken != null && this.CurrentUserCredential.IsRemembered
                && !string.IsNullOrEmpty(this.CurrentAccessToken.AccessToken)
                && !string.IsNullOrEmpty(this.CurrentAccessToken.RefreshToken);

            return success;
        }

        /// <summary>
        /// Always reports success. It passes the stored credential to AuthenticatePendingUser and
        /// hands the stored token to the downloads service without checking any result.
        /// </summary>
        private AuthenticationResult LoginPendingUser()
        {
            this.authenticationService.AuthenticatePendingUser(this.CurrentUserCredential);
            this.authenticationService.DownloadsService.SetUserAccessToken(this.CurrentAccessToken);

            return AuthenticationResult.Success;
        }

        /// <summary>
        /// Re-validates the stored credential with the service and passes the stored token on only
        /// for a non-null answer. CurrentUserCredential is left unchanged either way.
        /// </summary>
        private AuthenticationResult LoginActiveUser()
        {
            UserCredential user = this.authenticationService.GetUserCredential(this.CurrentUserCredential);

            if (user != null)
            {
                this.authenticationService.DownloadsService.SetUserAccessToken(this.CurrentAccessToken);

                return AuthenticationResult.Success;
            }

            return AuthenticationResult.Failure;
        }

        private void SaveRegistrationData(UserCredential userCredential, AccessTokenResponse userAccessToken)
        {
            this.CurrentUserCredential = userCredential;
            this.authenticationDataPersister.SaveRegistrationData(userCredential.Name, userCredential.HashedKey);
            this.authenticationDataPersister.SaveLoginData(userCredential.Name, userCredential.HashedKey);

            this.CurrentAccessToken = userAccessToken;
            this.authenticationDataPersister.SaveRegistrationDataNew(userAccessToken);
            this.authenticationDataPersister.SaveLoginDataNew(userAccessToken);
        }

        private void RaiseCurrentCredentialChanged()
        {
            // Handlers get no details in the arguments and read CurrentUserCredential themselves.
            if (this.CurrentUserCredentialChanged != null)
            {
                this.CurrentUserCredentialChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Calls function until functionSucceeded accepts its result or 60 attempts are used, then
        /// returns the last result even if it was never accepted. It sleeps one second after every
        /// attempt, including a successful one. A first-try success therefore still takes about one
        /// second, and total failure about sixty.
        /// </summary>
        private T RetryFunction<T>(Func<T> function, Func<T, bool> functionSucceeded)
        {
            int remainingAttempts = 60;
            bool hasRequestSucceeded = false;
            T result = default(T);

            while (remainingAttempts > 0 && !hasRequestSucceeded)
            {
                result = function.Invoke();
                hasRequestSucceeded = functionSucceeded.Invoke(result);

                remainingAttempts--;
                Thread.Sleep(1000);
            }

            return result;
        }
    }
}
