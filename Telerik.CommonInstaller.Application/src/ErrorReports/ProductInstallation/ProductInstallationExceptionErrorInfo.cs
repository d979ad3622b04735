/*
 * Error report for a product installation that failed with an exception. The body and mail subject
 * are built from shared format strings in ProductInstallationCommonErrorInfo, and no log content
 * is produced.
 */
using System;
using Telerik.CommonInstaller.Application.Helpers;

namespace Telerik.CommonInstaller.Application.ErrorReports.ProductInstallation
{
    public class ProductInstallationExceptionErrorInfo : ProductInstallationErrorInfoBase
    {
        public ProductInstallationExceptionErrorInfo(string shortDescription, string detailedDescription, ProductInfo productInfo, string installerName, ErrorClassifier errorClassifier)
            : base(shortDescription, detailedDescription, productInfo, installerName, errorClassifier)
        {
        }

        public override string GetFormattedReport()
        {
            // Fills the shared report format with a newline, the running application's version,
            // the short description and Details, which is used as-is with nothing appended.
            return String.Format(ProductInstallationCommonErrorInfo.ReportErrorFormatString, Environment.NewLine,
                ApplicationVersionHelper.ApplicationVersion, ShortDescription, Details);
        }

        public override string GetSubject()
        {
            return String.Format(ProductInstallationCommonErrorInfo.ReportSubjectFormatString, ProductInfo.ProductName,
                ShortDescription);
        }

        /// <summary>
        /// Null means there is no log content; the log-based variant returns its full report here
        /// instead.
        /// </summary>
        public override string GetLogFileContent()
        {
            return null;
        }
    }
}
