/*
 * Error report for a product installation described by an installer log file. The body is the
 * details text followed by that file's whole contents, or by a placeholder line when there is no
 * file.
 */
using System;
using System.IO;
using Telerik.CommonInstaller.Application.Helpers;

namespace Telerik.CommonInstaller.Application.ErrorReports.ProductInstallation
{
    public class ProductInstallationLogErrorInfo : ProductInstallationErrorInfoBase
    {
        private const string NoLogMessage = "None";
        private const string LogFileMissingMessage = "Log file missing";

        public ProductInstallationLogErrorInfo(string shortDescription, string details, string logFilePath, ProductInfo productInfo, string installerName, ErrorClassifier errorClassifier)
            :
                base(shortDescription, details, productInfo, installerName, errorClassifier)
        {
            LogFilePath = logFilePath;
        }

        public string LogFilePath { get; private set; }

        public override string GetFormattedReport()
        {
            // GetErrorLog rereads the file on every call, so a report built later shows the file
            // as it is at that moment.
            return String.Format(ProductInstallationCommonErrorInfo.ReportErrorFormatString, Environment.NewLine,
                ApplicationVersionHelper.ApplicationVersion, ShortDescription, GetErrorLog());
        }

        public override string GetSubject()
        {
            return String.Format(ProductInstallationCommonErrorInfo.ReportSubjectFormatString, ProductInfo.ProductName,
                ShortDescription);
        }

        public override string GetLogFileContent()
        {
            // Returns the same text as the report, so the log content includes the version, the
            // details and the full log.
            return GetFormattedReport();
        }

        private string GetErrorLog()
        { 
            // Each outcome starts with Details and a newline. No path gives "None", a path that
            // does not exist gives "Log file missing", and otherwise the whole file is read into
            // memory.
            if (String.IsNullOrEmpty(LogFilePath))
            {
                return this.Details + Environment.NewLine + NoLogMessage;
            }
            if(!File.Exists(LogFilePath))
            {
                return this.Details + Environment.NewLine + LogFileMissingMessage;                                
            }
            
            using (var sr = new StreamReader(LogFilePath))
            {
                return this.Details + Environment.NewLine + sr.ReadToEnd();
            }            
        }

    }
}
