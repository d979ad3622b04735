/*
 * View model for the crash-report dialog: it shows the formatted report and details of an
 * application crash, validates an optional email through IDataErrorInfo, and sends the report when
 * its command runs. The Email setter writes validation results into the ErrorContainer, which both
 * the indexer and EmailValidationError read. SendErrorReport refuses to send while that container
 * holds an error. RequireEmail checks the current user credentials each time it is read.
 */
using System;
using System.Windows.Input;
using Telerik.CommonInstaller.Application.ErrorReports;
using Telerik.CommonInstaller.Application.ErrorReports.Application;
using Telerik.CommonInstaller.InstallerUIBase.Dialogs.Interfaces;
using Telerik.CommonInstaller.InstallerUIBase.Helpers;
using Telerik.CommonInstaller.InstallerUIBase.ViewModels;
using Telerik.CommonInstaller.Application.Helpers;
using Telerik.CommonInstaller.Application.Services;

namespace Telerik.CommonInstaller.InstallerUIBase.Dialogs.ViewModels
{
    public class ApplicationErrorReporterViewModel: ViewModelBase, System.ComponentModel.IDataErrorInfo
    {
        private readonly ICommand sendReportCommand;
        private readonly IView view;
        private readonly IApplicationCrashErrorInfo errorInfo;
        private readonly ErrorContainer errors;
        private string email;

        public ApplicationErrorReporterViewModel(IApplicationCrashErrorInfo errorInfo, IView view)
        {
            this.errorInfo = errorInfo;
            // The report text is formatted once here and stays fixed for the life of the dialog.
            Report = errorInfo.GetFormattedReport();
            this.view = view;
            sendReportCommand = new DelegateCommand(SendErrorReport);
            errors = new ErrorContainer();
        }

        //*** PROPERTIES *** ** *** ** *** ** *** ** ***

        public virtual string Email
        {
            get { return email; }
            set
            {
                // Setting the same value skips validation and both change notifications.
                if (email == value)
                {
                    return;
                }

                email = value;
                ValidateEmailField();
                RaisePropertyChanged("Email");
                // EmailValidationError is derived from the error container, so it is raised after
                // validation has updated the container.
                RaisePropertyChanged("EmailValidationError");
            }
        }

        public bool EmailValidationError
        {
            get { return errors.ContainsErrors; }
        }

        public virtual bool RequireEmail
        {
            get
            {
                return !AuthenticationService.Instance.UserCredentialsValid;
            }
        }

        public ICommand SendReportCommand
        {
            get { return this.sendReportCommand; }
        }
        
        public string Report { get; private set; }
        public string Description
        {
            get { return errorInfo.ShortDescription; }
        }
        public string Details
        {
            get { return errorInfo.Details; }
        }

        //IDataErrorInfo implementation
        public string Error
        {
            get { return null; }
        }

        public string this[string columnName]
        {
            get
            {
                return errors.GetError(columnName);
            }
        }

        //*** METHODS *** ** *** ** *** ** *** ** ***

        private void ValidateEmailField()
        {
            // Validation runs only while credentials are invalid; otherwise the container is left
            // as it is.
            if(!RequireEmail)
            {
                return;
            }

             errors.ClearError("Email");

            // Only spaces are trimmed, so an empty or all-space email counts as no email. Any
            // other text must pass the validator.
            if (Email.Trim(' ') != string.Empty && !EmailValidator.CheckValidEmail(Email))
            {                
                errors.SetError("Email", "Email is not valid");
            }
        }

        //*** CALLBACK METHODS ***

        private void SendErrorReport(object parameter)
        {
            // With a validation error the command does nothing and the dialog stays open.
            if(errors.ContainsErrors)
            {
                return;
            }

            try
            {
				// Ignore any exceptions in sending diagnostics
                try
                {
                    if (RequireEmail)
                    {
                        ErrorReportingService.Instance.SendErrorReport(errorInfo, Email);
                    }
                    else
                    {
                        ErrorReportingService.Instance.SendAuthenticatedErrorReport(errorInfo);
                    }

                    // The session is ended as failed only if sending did not throw. The empty
                    // catch swallows send failures, and the finally closes the view in every case.
                    SessionService.Instance.EndSession(SessionEndReasonType.Failed);
                }
                catch
                {
                }
            }
            finally
            {
                this.view.Close();
            }            
        }
    }
}
