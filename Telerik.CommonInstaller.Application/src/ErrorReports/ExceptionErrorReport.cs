/*
 * Wraps an exception as an error report. Details hold any caller text followed by the exception's
 * full ToString output. The short description is derived from the exception on first use and then
 * cached.
 */
using System;
using Telerik.CommonInstaller.Application.Exceptions;
using Telerik.CommonInstaller.Application.Helpers;

namespace Telerik.CommonInstaller.Application.ErrorReports
{
    public class ExceptionErrorReport : IErrorReport
    {
        private string shortDescription;

        public ExceptionErrorReport(Exception e, string productName)
            : this(e, productName, null)
        {
        }

        /// <summary>
        /// The exception must not be null, because its ToString is read while building Details.
        /// </summary>
        public ExceptionErrorReport(Exception e, string productName, string details)
        {
            Exception = e;
            ProductName = productName;

            Details = string.Empty;

            if (!string.IsNullOrEmpty(details))
            {
                // A newline separates the caller's text from the exception dump; empty or null
                // details add nothing.
                Details += details + Environment.NewLine;
            }

            this.Details += Exception.ToString();
        }

        public string ShortDescription
        {
            get
            {
                // An empty result is not treated as cached, so it is derived again on each read.
                if (string.IsNullOrEmpty(shortDescription))
                {
                    shortDescription = ExceptionMessageHelper.GetShortDescription(Exception);
                }

                return shortDescription;
            }
        }

        public string ProductName { get; private set; }

        public Exception Exception { get; private set; }

        public string Details { get; private set; }

        public string GetFormattedReport()
        {
            return string.Format(ErrorReport.ErrorReportFormatString, Environment.NewLine, ApplicationVersionHelper.ApplicationVersion, this.ShortDescription, this.Details);
        }
    }
}
