/*
 * Error report whose formatted text is the stored details followed by the log file's contents,
 * which are read only when the report is formatted.
 */
using System;
using System.IO;
using Telerik.CommonInstaller.Application.Helpers;

namespace Telerik.CommonInstaller.Application.ErrorReports
{
    public class LogErrorReport : IErrorReport
    {
        private const string NoLogMessage = "None";

        private const string LogFileMissingMessage = "Log file missing";

        public LogErrorReport(string shortDescription, string details, string logFilePath, string productName)
        {
            this.ShortDescription = shortDescription;
            this.LogFilePath = logFilePath;
            this.ProductName = productName;
            this.Details = details;
        }

        public string ShortDescription { get; private set; }

        public string ProductName { get; private set; }

        public string LogFilePath { get; private set; }

        public string Details { get; private set; }

        public string GetFormattedReport()
        {
            return string.Format(ErrorReport.ErrorReportFormatString, Environment.NewLine,
                ApplicationVersionHelper.ApplicationVersion, this.ShortDescription, GetErrorLog());
        }

        /// <summary>
        /// Handles three cases after the details: no path gives "None", a path with no file gives
        /// "Log file missing", and otherwise the whole file is appended. The file is read again on
        /// each call, so the report reflects the log at formatting time.
        /// </summary>
        private string GetErrorLog()
        {
            if (string.IsNullOrEmpty(this.LogFilePath))
            {
                return this.Details + Environment.NewLine + NoLogMessage;
            }

            if (!File.Exists(this.LogFilePath))
            {
                return this.Details + Environment.NewLine + LogFileMissingMessage;
            }

            using (var sr = new StreamReader(this.LogFilePath))
            {
                return this.Details + Environment.NewLine + sr.ReadToEnd();
            }
        }
    }
}
