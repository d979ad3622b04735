/*
 * Backs a login form that adds a required password field to the fields inherited from its base
 * form and exposes three flags: remembered credentials, read-only email and a forgot-password
 * option. The flags raise change notification only when the value really differs. The constructor
 * wires two commands. The forgot-password command does not navigate by itself; it only raises
 * ForgotPasswordRequested for any subscriber. The open-URI command hands a link to the browser
 * service and falls back to the forgot-email-or-password link when it gets no link.
 */
using System;
using System.Windows.Input;
using Telerik.CommonInstaller.Application;
using Telerik.CommonInstaller.Application.Services;
using Telerik.CommonInstaller.InstallerUIBase.Helpers;
using Telerik.CommonInstaller.InstallerUIBase.WebInstallerBase.Controls.ViewModels;

namespace Telerik.CommonInstaller.InstallerUIBase.ViewModels
{
    public class LoginFormViewModel : AuthenticationFormViewModel
    {
        /// <summary>
        /// The remember-credentials box starts checked, because the backing field below is
        /// initialised from this constant.
        /// </summary>
        private const bool RememberCredentialsDefaultValue = true;

        private readonly DelegateCommand openUriCommand;
        private bool shouldShowForgotPasswordOption;
        private bool isEmailReadonly;
        private bool rememberCredentials = RememberCredentialsDefaultValue;
        /// <summary>
        /// This flag is kept apart from RememberCredentials, and nothing in this class sets it, so
        /// its value comes only from outside callers.
        /// </summary>
        private bool areCredentialsRemembered;

        public LoginFormViewModel(bool shouldAggregateMissingRequiredFieldsErrors)
            : base(shouldAggregateMissingRequiredFieldsErrors)
        {
            this.openUriCommand = new DelegateCommand(this.OpenUri);
            this.ForgotPasswordCommand = new DelegateCommand(this.RaiseForgotPasswordRequested);
            this.isEmailReadonly = false;
            // The password field is built and registered before RefreshIsEmpty runs, so it is
            // already in AllFields when that call happens.
            this.InitializePasswordField();
            this.ShouldPushValidationToUI = true;
            this.RefreshIsEmpty();
        }

        public event EventHandler ForgotPasswordRequested;

        public ICommand ForgotPasswordCommand { get; private set; }

        public FormFieldViewModel PasswordField { get; private set; }

        public bool RememberCredentials
        {
            get
            {
                return this.rememberCredentials;
            }

            set
            {
                if (this.rememberCredentials == value)
                {
                    return;
                }

                this.rememberCredentials = value;
                this.RaisePropertyChanged("RememberCredentials");
            }
        }

        public bool AreCredentialsRemembered
        {
            get
            {
                return this.areCredentialsRemembered;
            }

            set
            {
                if (this.areCredentialsRemembered == value)
                {
                    return;
                }

                this.areCredentialsRemembered = value;
                this.RaisePropertyChanged("AreCredentialsRemembered");
            }
        }

        public string ForgotEmailOrPasswordUri
        {
            get
            {
                // The link is read from the shared links instance on each access and is not cached
                // in this view model.
                return TelerikWebsiteLinks.Instance.ForgotEmailOrPasswordUri;
            }
        }

        public string SupportUri
        {
            get
            {
                return TelerikWebsiteLinks.Instance.SupportUri;
            }
        }

        public ICommand OpenUriCommand
        {
            get
            {
                return this.openUriCommand;
            }
        }

        public bool IsEmailReadonly
        {
            get
            {
                return this.isEmailReadonly;
            }

            set
            {
                if (this.isEmailReadonly == value)
                {
                    return;
                }

                this.isEmailReadonly = value;
                this.RaisePropertyChanged("IsEmailReadonly");
            }
        }

        public bool ShouldShowForgotPasswordOption
        {
            get
            {
                return this.shouldShowForgotPasswordOption;
            }

            set
            {
                if (this.shouldShowForgotPasswordOption == value)
                {
                    return;
                }

                this.shouldShowForgotPasswordOption = value;
                this.RaisePropertyChanged("ShouldShowForgotPasswordOption");
            }
        }

        private void InitializePasswordField()
        {
            // The field is created as required and added to AllFields, so the base form handles it
            // alongside its other fields.
            this.PasswordField = new RequiredFormFieldViewModel(true, "Password");
            this.AllFields.Add(this.PasswordField);

            // The field is hooked up through the base class's value-changed subscription, the same
            // way the inherited fields are.
            this.SubscribeForFieldValueChanged(this.PasswordField);
        }

        private void RaiseForgotPasswordRequested(object parameter)
        {
            // With no subscribers, the forgot-password command does nothing at all.
            if (this.ForgotPasswordRequested != null)
            {
                this.ForgotPasswordRequested(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Opens the link given as the command parameter, or the forgot-email-or-password link
        /// when no parameter is given.
        /// </summary>
        private void OpenUri(object param)
        {
            // A bound parameter such as SupportUri opens that link through ToString, and a null
            // parameter opens ForgotEmailOrPasswordUri. The result of TryOpenUrl is ignored.
            BrowserService.Instance.TryOpenUrl(param != null ? param.ToString() : ForgotEmailOrPasswordUri);
        }
    }
}
