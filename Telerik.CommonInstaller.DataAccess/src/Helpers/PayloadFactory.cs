/*
 * Builds the small key-value dictionaries sent with metrics and error reports, one method for each
 * kind of report. Each call returns a new dictionary, so the caller may add entries to it.
 */
using System;
using System.Collections.Generic;
using Telerik.CommonInstaller.DataAccess.Exceptions;
using Telerik.CommonInstaller.DataModels;

namespace Telerik.CommonInstaller.DataAccess.Helpers
{
    /// <summary>
    /// Builds the payloads of the metrics and error reports.
    /// </summary>
    public static class PayloadFactory
    {
        /// <summary>
        /// The URL and exception entries match the payload of HandledErrorMetricsReporter, with the
        /// retry number added, as RetryHandler gives it to its callback (1 to 3).
        /// </summary>
        public static IDictionary<string, object> GetServiceCallRetryPayload(int retryCount, Exception e)
        {
            return new Dictionary<string, object>
            {
                { "RetryCount", retryCount },
                { "URL", new UrlRetriever().GetUrl(e) },
                { "Exception", MetricsHelper.GetInnerMostExceptionMessage(e) }
            };
        }

        public static IDictionary<string, object> GetFileArtifactPayload(DownloadOptionFile file)
        {
            return new Dictionary<string, object>
            {
                { "ProductId", file.ProductId },
                { "ReleaseId", file.ReleaseId },
                { "DownloadOptionId", file.DownloadOptionId },
                { "FileId", file.FileId },
                { "Name", file.Name }
            };
        }

        public static IDictionary<string, object> GetStackTracePayload(Exception e)
        {
            // e.ToString() holds the exception type, the message, the inner exceptions and the
            // stack trace, not the stack trace alone.
            return new Dictionary<string, object> { { "StackTrace", e.ToString() } };
        }

        public static IDictionary<string, object> GetInstallationLogPayload(string installationLog, string errorCategory)
        {
            return new Dictionary<string, object> { { "InstallationLog", installationLog }, { "ErrorCategory", errorCategory } };
        }

        public static IDictionary<string, object> GetRememberCredentialsPayload(bool rememberCredentials)
        {
            return new Dictionary<string, object> { { "RememberCredentials", rememberCredentials } };
        }
    }
}
