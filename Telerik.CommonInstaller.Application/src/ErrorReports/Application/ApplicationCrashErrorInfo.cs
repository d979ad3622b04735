/*
 * Builds the subject and body of a crash report from an exception and an installer name. The body
 * joins the application version, a short description chosen by the exception's type, and details
 * made of optional extra text followed by the exception's full string form.
 */
using System;
using Telerik.CommonInstaller.Application.Exceptions;
using Telerik.CommonInstaller.Application.Helpers;

namespace Telerik.CommonInstaller.Application.ErrorReports.Application
{
    public class ApplicationCrashErrorInfo : IApplicationCrashErrorInfo
    {
        /// <summary>
        /// Index 0 is the newline, 1 the application version, 2 the short description and 3 the
        /// details, matching the argument order in GetFormattedReport.
        /// </summary>
        public static readonly string ApplicationCrashErrorFormatString = "Application Version: {1}{0}Description: {2}{0}Details:{0}{3}{0}";

        /// <summary>
        /// For installer name Setup and a connectivity exception this gives "Setup: Internet
        /// connectivity failure".
        /// </summary>
        public static readonly string ApplicationCrashSubjectFormatString = "{0}: {1}";

        private string shortDescription;

        public ApplicationCrashErrorInfo(Exception exception, string installerName)
            : this(exception, installerName, null)
        {
        }

        public ApplicationCrashErrorInfo(Exception exception, string installerName, string details)
        {
            this.Exception = exception;
            this.Details = string.Empty;

            // Extra details, when given, go on their own line ahead of the exception text.
            if (!string.IsNullOrEmpty(details))
            {
                this.Details += details + Environment.NewLine;
            }

            // A null exception throws here, so the constructor needs a non-null exception.
            this.Details += this.Exception.ToString();

            this.InstallerName = installerName;
        }

        public Exception Exception
        {
            get;
            private set;
        }

        public string InstallerName
        {
            get;
            private set;
        }

        public string ShortDescription
        {
            get
            {
                // The description is looked up on first read and then reused.
                if (string.IsNullOrEmpty(this.shortDescription))
                {
                    this.shortDescription = ExceptionMessageHelper.GetShortDescription(this.Exception);
                }

                return this.shortDescription;
            }
        }

        public string Details
        {
            get;
            private set;
        }

        public string GetFormattedReport()
        {
            return string.Format(ApplicationCrashErrorInfo.ApplicationCrashErrorFormatString, Environment.NewLine, ApplicationVersionHelper.ApplicationVersion, this.ShortDescription, this.Details);
        }

        public string GetSubject()
        {
            return string.Format(ApplicationCrashErrorInfo.ApplicationCrashSubjectFormatString, this.InstallerName, this.ShortDescription);
        }
    }
}
