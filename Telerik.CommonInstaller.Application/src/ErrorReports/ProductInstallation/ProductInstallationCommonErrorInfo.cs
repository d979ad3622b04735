using System;
using Telerik.CommonInstaller.Application.Helpers;
using Telerik.CommonInstaller.DataModels;
using Telerik.CommonInstaller.DataModels.Interfaces;

// ReSharper disable once CheckNamespace
namespace Telerik.CommonInstaller.Application.ErrorReports.ProductInstallation
{
	/// <summary>
	/// The most common expected error type. The installation has failed with an error code and this error type has aggregated all others occurrences that are not named and processed.
	/// </summary>
	public class ProductInstallationCommonErrorInfo : ProductInstallationErrorInfoBase
	{
		/// <summary>
		/// {0} is the newline; {1} to {3} are version, description and details, in the order passed
		/// to string.Format.
		/// </summary>
		public static readonly string ReportErrorFormatString = "Application Version: {1}{0}Description: {2}{0}Details:{0}{3}{0}";
		public static readonly string ReportSubjectFormatString = "{0}: {1}";

		public ProductInstallationCommonErrorInfo(string shortDescription, ProductInfo productInfo, string installerName, string details, ErrorClassifier errorClassifier)
			: base(shortDescription, details, productInfo, installerName, errorClassifier)
		{
		}

		public override string GetFormattedReport()
		{
			return string.Format(ReportErrorFormatString, Environment.NewLine, ApplicationVersionHelper.ApplicationVersion, this.ShortDescription, this.Details);
		}

		public override string GetSubject()
		{
			return string.Format(ReportSubjectFormatString, this.ProductInfo.ProductName, this.ShortDescription);
		}

		public override string GetLogFileContent()
		{
			// This error type has no log file content to attach.
			return null;
		}
	}
}
