/*
 * Drives the login and registration page of the web installer. Before handing a login to the base
 * class, it checks on a background thread whether the email is still awaiting account activation.
 * It also lets the user resend the activation email. Both background operations report back on the
 * main dispatcher. Successful login and registration are recorded in both the metrics service and
 * the tracking service before the base class continues.
 */
using System;
using System.Collections.Generic;
using System.Windows.Threading;
using Telerik.CommonInstaller.Application.Services;
using Telerik.CommonInstaller.DataAccess;
using Telerik.CommonInstaller.DataAccess.Events;
using Telerik.CommonInstaller.DataAccess.Helpers;
using Telerik.CommonInstaller.InstallerUIBase.Helpers;
using Telerik.CommonInstaller.InstallerUIBase.ViewModels;
using Telerik.CommonInstaller.InstallerUIBase.WebInstallerBase.ViewModels;
using Telerik.CommonInstaller.WebInstaller.Controls.ViewModels;
using Telerik.CommonInstaller.WebInstaller.Metrics;

namespace Telerik.CommonInstaller.WebInstaller.ViewModels
{
    public class WebInstallerAuthenticationPageViewModel : AuthenticationPageViewModelBase
    {
        #region Fields

        private readonly IMetricsService metricsService;
        private readonly ProductVersionServiceWrapper trackingService;

        /// <summary>
        /// Set by CreateLoginFormViewModel and read from the background callbacks, which assume it
        /// was created before any login or resend runs.
        /// </summary>
        private WebInstallerLoginFormViewModel loginForm;

        #endregion

        #region C-tor

        public WebInstallerAuthenticationPageViewModel(Dispatcher mainDispatcher, IMetricsService metricsService,
            ProductVersionServiceWrapper trackingService, Application.DataModel.ProductCollection productCollection)
            : base(mainDispatcher, productCollection)
        {
            this.PageName = "AuthenticationPage";
            this.PageNumber = 3;
            this.metricsService = metricsService;
            this.trackingService = trackingService;
        }

        #endregion

        protected override LoginFormViewModel CreateLoginFormViewModel()
        {
            DelegateCommand resendActivationEmailCommand = new DelegateCommand(this.ResendActivationEmail);
            this.loginForm = new WebInstallerLoginFormViewModel(resendActivationEmailCommand);

            return this.loginForm;
        }

        protected override void OnRegistrationSuccessful()
        {
            this.metricsService.TrackAuthenticationRegistration();
            this.trackingService.LogUserAuthenticationAsync(UserAuthentication.RegistrationType);

            base.OnRegistrationSuccessful();
        }

        protected override void OnLoginSuccessful()
        {
            this.metricsService.TrackAuthenticationLogin();
            this.trackingService.LogUserAuthenticationAsync(UserAuthentication.LoginType);

            // Also reports whether the user chose to remember credentials, through the shared
            // wrapper instance rather than the injected trackingService field.
            IDictionary<string, object> payload = PayloadFactory.GetRememberCredentialsPayload(this.LoginForm.RememberCredentials);
            DataAccess.ProductVersionServiceWrapper.Instance.ReportMetricsAsync("RememberCredentials", payload);

            base.OnLoginSuccessful();
        }

        protected override void PerformLogin(string email, string password, bool rememberCredentials, bool useRemembered)
        {
            this.SetBusyState(true);

            // Delegate BeginInvoke runs the pending-activation check on a thread-pool thread, so
            // the UI stays responsive while the busy state is shown.
            Func<bool> checkIsClientPendingAction = () => AuthenticationService.Instance.CheckIsClientPending(email);

            AsyncCallback callback = result =>
                {
                    // Invoke marshals back to the UI thread. EndInvoke there returns the check
                    // result, or rethrows on that thread any exception the check raised.
                    this.MainDispatcher.Invoke(() =>
                    {
                        bool clientIsPending = checkIsClientPendingAction.EndInvoke(result);
                        this.loginForm.EmailHasPendingActivation = clientIsPending;
                        // Only an email with no pending activation proceeds to the real login. A
                        // pending one just clears the busy flag and leaves the form showing the
                        // pending state.
                        if (!clientIsPending)
                        {
                            this.InnerPerformLogin(email, password, rememberCredentials, useRemembered);
                        }
                        else
                        {
                            this.SetBusyState(false);
                        }
                    });
                };

            checkIsClientPendingAction.BeginInvoke(callback, null);
        }

        private void ResendActivationEmail(object param)
        {
            // A null or non-string parameter does nothing, and the busy state is not set.
            string email = param as string;
            if (email != null)
            {
                this.SetBusyState(true);

                Func<OperationResult> resendActivationEmailAction = () => AuthenticationService.Instance.ResendRegistrationEmail(email);

                AsyncCallback callback = result =>
                {
                    this.MainDispatcher.Invoke(() =>
                    {
                        OperationResult operationResult = resendActivationEmailAction.EndInvoke(result);
                        // The pending flag is cleared whatever the outcome, and both the success
                        // and failure messages go through the form's Error property.
                        this.loginForm.EmailHasPendingActivation = false;
                        this.SetBusyState(false);

                        if (operationResult.OperationSuccessful)
                        {
                            string message = string.Format("Activation email has been sent to {0}.", email);
                            this.LoginForm.Error = message;
                        }
                        else
                        {
                            this.LoginForm.Error = operationResult.DisplayMessage;
                        }
                    });
                };

                resendActivationEmailAction.BeginInvoke(callback, null);
            }
        }

        private void InnerPerformLogin(string email, string password, bool remember, bool useRemembered)
        {
            // Goes to the base implementation. Calling PerformLogin directly would reach this
            // override again and start another pending check.
            base.PerformLogin(email, password, remember, useRemembered);
        }
    }
}
