/*
 * Validates the proxy host, port and optional username a user types for network access, and
 * reports errors through IDataErrorInfo and an Error summary string. Each field setter trims its
 * input, recomputes whether the form counts as empty, validates that field, refreshes the summary
 * and then raises change notification. When the form is empty and the constructor allowed empty
 * forms, or a reset is running, errors are cleared and hidden. Choosing IE settings clears the
 * manual fields and makes ContainsErrors false; TryCreateWebProxy builds the proxy from the fields
 * and turns any failure into a host error.
 */
using System;
using System.ComponentModel;
using System.Net;
using Telerik.CommonInstaller.Application.Helpers;
using Telerik.CommonInstaller.InstallerUIBase.Helpers;
using Telerik.CommonInstaller.InstallerUIBase.ViewModels;

namespace Telerik.CommonInstaller.InstallerUIBase.Dialogs.ViewModels
{
    public class ProxySettingsSectionViewModel : ViewModelBase, IDataErrorInfo
    {
        private const string ProxyPropertyName = "Proxy";
        private const string PortPropertyName = "Port";
        private const string UsernamePropertyName = "Username";

        private const string RequiredFieldFormatString = "{0} is required";
        private const string ProxyInvalidFormatString = "{0} is invalid";
        private const string PortIsInvalidFormatString = "Port range: 0 - 65535";

        /// <summary>
        /// Per-property messages keyed by the property-name constants; the indexer and Error read
        /// from it.
        /// </summary>
        private readonly ErrorContainer errors;
        /// <summary>
        /// When true, a blank form shows no errors and needs no fields; when false, blank required
        /// fields are reported once validation runs.
        /// </summary>
        private readonly bool emptyFormValid;

        private string proxy;
        private string port;
        private string username;
        private string password;
        private string error;
        private bool isEmpty;
        private bool proxyAuthenticationRequired;

        private bool useIESettings;
        /// <summary>
        /// Set only by Reset so that the cascade of setter calls it triggers neither records nor
        /// displays errors.
        /// </summary>
        private bool resetInProgress;

        public ProxySettingsSectionViewModel(bool emptyFormValid = true)
        {
            this.emptyFormValid = emptyFormValid;
            this.errors = new ErrorContainer();
            // With every field still null the form is empty, so with the default flag this runs
            // ForceValidation and Error becomes an empty string.
            this.RefreshIsEmpty();
        }

        public bool UseIESettings
        {
            get
            {
                return this.useIESettings;
            }

            set
            {
                if (this.useIESettings == value)
                {
                    return;
                }

                // Clearing runs only when switching from manual settings to IE settings, and
                // before the flag flips; Username keeps its value.
                if (this.useIESettings == false)
                {
                    this.ClearProxySettings();
                }

                this.useIESettings = value;
                this.RaisePropertyChanged("UseIESettings");
                // CredentialsSectionEnabled depends on this flag, so the view is notified to
                // re-read it too.
                this.RaisePropertyChanged("CredentialsSectionEnabled");
            }
        }

        public bool CredentialsSectionEnabled
        {
            get
            {
                return !this.UseIESettings && this.ProxyAuthenticationRequired;
            }
        }

        public bool ProxyAuthenticationRequired
        {
            get
            {
                return this.proxyAuthenticationRequired;
            }

            set
            {
                if (this.proxyAuthenticationRequired == value)
                {
                    return;
                }

                this.proxyAuthenticationRequired = value;
                this.RaisePropertyChanged("ProxyAuthenticationRequired");
                this.RaisePropertyChanged("CredentialsSectionEnabled");

                // Once credentials no longer apply, any stale Username error is dropped and
                // Username is re-raised so bindings query the indexer again and remove the error
                // display.
                if (this.CredentialsSectionEnabled == false)
                {
                    this.errors.ClearError(UsernamePropertyName);
                    this.UpdateErrorSummary();
                    this.RaisePropertyChanged(UsernamePropertyName);
                }

                // Toggling authentication can change emptiness: with Proxy and Port blank, the
                // form is empty either way unless a username is filled in.
                this.RefreshIsEmpty();
            }
        }

        public string Proxy
        {
            get
            {
                return this.proxy;
            }

            set
            {
                // Compares the untrimmed input with the stored trimmed value, so " myproxy " after
                // "myproxy" still re-runs validation. A null value is not accepted here, because
                // Trim on it throws.
                if (this.proxy == value)
                {
                    return;
                }

                this.proxy = value.Trim();
                // Emptiness must be refreshed first, because the validation below is skipped while
                // the form is empty and empty forms are allowed.
                this.RefreshIsEmpty();
                this.ValidateProxyHost();
                this.UpdateErrorSummary();

                this.RaisePropertyChanged(ProxyPropertyName);
            }
        }

        public string Port
        {
            get
            {
                return this.port;
            }

            set
            {
                if (this.port == value)
                {
                    return;
                }

                this.port = value.Trim();
                this.RefreshIsEmpty();
                // Uses the trimmed text, so " 8080 " is stored and parsed as "8080".
                this.ValidateProxyPort();
                this.UpdateErrorSummary();

                this.RaisePropertyChanged(PortPropertyName);
            }
        }

        public string Username
        {
            get
            {
                return this.username;
            }

            set
            {
                if (this.username == value)
                {
                    return;
                }

                this.username = value.Trim();
                this.RefreshIsEmpty();
                this.ValidateProxyUsername();
                this.UpdateErrorSummary();

                this.RaisePropertyChanged(UsernamePropertyName);
            }
        }

        public string Password
        {
            get
            {
                return this.password;
            }

            set
            {
                if (this.password == value)
                {
                    return;
                }

                // Not trimmed or validated, and it plays no part in emptiness, so spaces in a
                // password are kept.
                this.password = value;
                this.RaisePropertyChanged("Password");
            }
        }

        public string Error
        {
            get
            {
                return this.error;
            }

            set
            {
                if (this.error == value)
                {
                    return;
                }

                this.error = value;
                this.RaisePropertyChanged("Error");
            }
        }

        public bool IsEmpty
        {
            get
            {
                return this.isEmpty;
            }

            // Raises no change notification; the value only steers validation inside this class.
            private set
            {
                if (this.isEmpty == value)
                {
                    return;
                }

                this.isEmpty = value;
            }
        }

        public bool ContainsErrors
        {
            get
            {
                // Errors recorded before IE settings were chosen are ignored while that option is
                // on.
                return this.UseIESettings == false && this.errors.ContainsErrors;
            }
        }

        /// <summary>
        /// IDataErrorInfo lookup used by the bindings; returning an empty string tells WPF the
        /// property is valid.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                if (this.IsEmpty && this.emptyFormValid)
                {
                    return string.Empty;
                }

                return this.errors.GetError(columnName);
            }
        }

        /// <summary>
        /// Clears every recorded error before validating, so only problems in fields that currently
        /// apply remain. Raising the field changes afterwards makes the bindings query the indexer
        /// again.
        /// </summary>
        public void ForceValidation()
        {
            this.ClearAllErrors();
            this.ValidateFields();
            this.RaiseAllFieldsChanged();
            this.UpdateErrorSummary();
        }

        /// <summary>
        /// Port is parsed with int.Parse, so a blank or non-numeric port throws. That exception,
        /// like any from ProxyHelper, is caught and its message is stored as the Proxy error; the
        /// method then returns false with proxy null.
        /// </summary>
        public bool TryCreateWebProxy(out WebProxy proxy)
        {
            proxy = null;

            try
            {
                proxy = ProxyHelper.CreateWebProxy(this.Proxy, int.Parse(this.Port), this.ProxyAuthenticationRequired, this.Username, this.Password);
                return true;
            }
            catch (Exception ex)
            {
                this.errors.SetError(ProxyPropertyName, ex.Message);
                this.UpdateErrorSummary();
                return false;
            }
        }

        /// <summary>
        /// Setting UseIESettings first clears the manual fields when they were in use. Clearing
        /// ProxyAuthenticationRequired before Username means the username error is already gone
        /// when Username is emptied.
        /// </summary>
        public void Reset()
        {
            this.resetInProgress = true;
            this.UseIESettings = true;

            this.Proxy = string.Empty;
            this.Port = string.Empty;
            this.ProxyAuthenticationRequired = false;
            this.Username = string.Empty;
            this.Password = string.Empty;
            this.resetInProgress = false;
        }

        private void ValidateProxyHost()
        {
            this.errors.ClearError(ProxyPropertyName);

            // Each Validate method clears its own error before this check, so a suppressed field
            // ends up with no error rather than an outdated one.
            if ((this.IsEmpty && this.emptyFormValid) || this.resetInProgress)
            {
                return;
            }

            if (string.IsNullOrEmpty(this.Proxy))
            {
                this.errors.SetError(ProxyPropertyName, string.Format(RequiredFieldFormatString, ProxyPropertyName));
                return;
            }

            // RelativeOrAbsolute accepts a bare host name such as "myproxy" as a relative URI, so
            // a scheme is not required.
            if (Uri.IsWellFormedUriString(this.Proxy, UriKind.RelativeOrAbsolute) == false)
            {
                this.errors.SetError(ProxyPropertyName, string.Format(ProxyInvalidFormatString, ProxyPropertyName));
            }
        }

        private void ValidateProxyPort()
        {
            this.errors.ClearError(PortPropertyName);

            if ((this.IsEmpty && this.emptyFormValid) || this.resetInProgress)
            {
                return;
            }

            if (string.IsNullOrEmpty(this.Port))
            {
                this.errors.SetError(PortPropertyName, string.Format(RequiredFieldFormatString, PortPropertyName));
                return;
            }

            ushort portValue;
            // UInt16 parsing enforces the 0–65535 range in the message: "65535" passes, while
            // "65536", "-1" and "80a" fail.
            if (UInt16.TryParse(this.Port, out portValue) == false)
            {
                errors.SetError(PortPropertyName, PortIsInvalidFormatString);
            }
        }

        private void ValidateProxyUsername()
        {
            this.errors.ClearError(UsernamePropertyName);

            if ((this.IsEmpty && this.emptyFormValid) || this.resetInProgress)
            {
                return;
            }

            if (string.IsNullOrEmpty(this.Username))
            {
                this.errors.SetError(UsernamePropertyName, string.Format(RequiredFieldFormatString, UsernamePropertyName));
            }
        }

        /// <summary>
        /// Any property that can change what is suppressed calls this afterwards, so Error stays in
        /// step with the indexer.
        /// </summary>
        private void UpdateErrorSummary()
        {
            if ((this.IsEmpty && this.emptyFormValid) || this.resetInProgress)
            {
                this.Error = string.Empty;
                return;
            }

            this.Error = this.errors.GetErrorSummary();
        }

        private void RaiseAllFieldsChanged()
        {
            this.RaisePropertyChanged(ProxyPropertyName);
            this.RaisePropertyChanged(PortPropertyName);

            // Username is re-raised only when it applies, matching the fields that ValidateFields
            // checks.
            if (this.ProxyAuthenticationRequired)
            {
                this.RaisePropertyChanged(UsernamePropertyName);
            }
        }

        /// <summary>
        /// Nothing is validated while IE settings are used, so ForceValidation leaves the error set
        /// empty in that mode.
        /// </summary>
        private void ValidateFields()
        {
            if (this.UseIESettings)
            {
                return;
            }

            this.ValidateProxyHost();
            this.ValidateProxyPort();

            if (this.ProxyAuthenticationRequired)
            {
                this.ValidateProxyUsername();
            }
        }

        /// <summary>
        /// The form counts as empty when Proxy and Port are both blank and no username is in play,
        /// which means either authentication is off or Username is blank too. For example, a blank
        /// Proxy and Port with authentication on and Username "x" is not empty. The password is
        /// never considered.
        /// </summary>
        private void RefreshIsEmpty()
        {
            if (string.IsNullOrEmpty(this.Proxy)
                && string.IsNullOrEmpty(this.Port)
                && this.ProxyAuthenticationRequired == false)
            {
                this.IsEmpty = true;
            }
            else if (string.IsNullOrEmpty(this.Proxy)
                    && string.IsNullOrEmpty(this.Port)
                    && this.ProxyAuthenticationRequired
                    && string.IsNullOrEmpty(this.Username))
            {
                this.IsEmpty = true;
            }
            else
            {
                this.IsEmpty = false;
            }

            // Clears errors left over from earlier edits once the form becomes empty, or while a
            // reset runs; ForceValidation sets no fields, so this does not loop back here.
            if ((this.IsEmpty && this.emptyFormValid) || this.resetInProgress)
            {
                this.ForceValidation();
            }
        }

        private void ClearAllErrors()
        {
            this.errors.ClearError(ProxyPropertyName);
            this.errors.ClearError(PortPropertyName);
            this.errors.ClearError(UsernamePropertyName);
        }

        /// <summary>
        /// Each assignment goes through its setter, so emptiness, validation and notifications
        /// follow one step at a time.
        /// </summary>
        private void ClearProxySettings()
        {
            this.Proxy = string.Empty;
            this.Port = string.Empty;
            this.Password = string.Empty;
            this.ProxyAuthenticationRequired = false;
        }
    }
}
