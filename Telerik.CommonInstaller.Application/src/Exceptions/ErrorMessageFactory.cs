/*
 * Turns exceptions into short user-facing error titles and longer detail text. Web failures are
 * classified first: by HTTP status, then by known substrings of the message, and finally as a
 * connectivity failure. Other exceptions are looked up by type, after unwrapping one
 * TargetInvocationException, with a generic close-the-application text as the last resort. The
 * three lookup tables are either filled with defaults or injected whole.
 */
using System;
using System.Collections.Generic;
using Telerik.CommonInstaller.DataAccess.Exceptions;
using Telerik.CommonInstaller.Installation.Exe;
using Telerik.CommonInstaller.Operations.Download;

namespace Telerik.CommonInstaller.Application.Exceptions
{
    public class ErrorMessageFactory : UrlRetriever
    {
        /// <summary>
        /// Used for unmapped exception types and for a TargetInvocationException that has no inner
        /// exception.
        /// </summary>
        private const string DefaultMessage = "Application needs to close";
        private const string ConnectivityErrorMessage          = "Internet connectivity failure";
        private const string DownloadErrorMessage              = "Download failure";
        private const string ServiceErrorMessage               = "Failed to retrieve data from Telerik web service";    
        private const string ExeInstallationFailedErrorMessage = "Fatal error occured during installation";

        private const string NotFoundErrorMessage              = "The requested resource is currently not available on the server.";
        private const string BadGatewayErrorMessage            = "An intermediate proxy server received a bad response from another proxy or the origin server.";
        private const string GatewayTimeoutErrorMessage        = "An intermediate proxy server timed out while waiting for a response from another proxy or the origin server.";
        private const string ProxyAuthenticationRequiredErrorMessage = "The requested proxy requires authentication.";
        private const string ServiceUnavailableErrorMessage    = "The server is temporarily unavailable.";

        private const string DnsExceptionErrorMessageSubstring = "The remote name could not be resolved:";
        private const string DnsErrorMessage                   = "The remote name could not be resolved (Possible DNS error)";

        private const string SslExceptionErrorMessageSubstring = "The request was aborted: Could not create SSL/TLS secure channel";
        private const string SslExceptionErrorMessageSubstring2 = "Could not establish trust relationship for the SSL/TLS secure channel";
        private const string SslErrorMessage                   = "Cannot establish secure communication with Fabrikam servers (SSL/TLS error)";

        private const string ProtocolViolationExceptionErrorMessageSubstring = "The server committed a protocol violation";
        private const string ProtocolViolationErrorMessage = "Incorrect or unsupported protocol was committed by the server";

        private const string CertificateValidationFailedErrorMessageSubstring = "The remote certificate is invalid according to the validation procedure";
        private const string CertificateValidationFailedErrorMessage = "Certificate validation for secure communication with Fabrikam servers failed. Please ensure that latest Certification Authorities updates are installed.";

        /// <summary>
        /// Maps an exact exception type to a short title. Lookup uses the runtime type, so a
        /// subclass of a mapped type is not matched and gets DefaultMessage.
        /// </summary>
        private readonly Dictionary<Type, string> exceptionShortDescription;
        /// <summary>
        /// Maps the HTTP status of the web response to a short title; 500 and 503 share the same
        /// text.
        /// </summary>
        private readonly Dictionary<System.Net.HttpStatusCode, string> webExceptionShortDescription;
        /// <summary>
        /// Maps a message substring to a short title. Keys are tested with Contains in dictionary
        /// enumeration order, and the first key found wins; both SSL substrings lead to one text.
        /// </summary>
        private readonly Dictionary<string, string> webExceptionMessages;

        public ErrorMessageFactory()
        {
            exceptionShortDescription = new Dictionary<Type, string>();
            exceptionShortDescription.Add(typeof(ConnectivityException), ConnectivityErrorMessage);
            exceptionShortDescription.Add(typeof(DownloadOperationException), DownloadErrorMessage);
            exceptionShortDescription.Add(typeof(DataAccessException), ServiceErrorMessage);
            exceptionShortDescription.Add(typeof(ServiceDataInconsistentException), ServiceErrorMessage);
            exceptionShortDescription.Add(typeof(ExeInstallerException), ExeInstallationFailedErrorMessage);

            webExceptionShortDescription = new Dictionary<System.Net.HttpStatusCode, string>();
            webExceptionShortDescription.Add(System.Net.HttpStatusCode.NotFound, NotFoundErrorMessage);
            webExceptionShortDescription.Add(System.Net.HttpStatusCode.BadGateway, BadGatewayErrorMessage);
            webExceptionShortDescription.Add(System.Net.HttpStatusCode.GatewayTimeout, GatewayTimeoutErrorMessage);
            webExceptionShortDescription.Add(System.Net.HttpStatusCode.ProxyAuthenticationRequired, ProxyAuthenticationRequiredErrorMessage);
            webExceptionShortDescription.Add(System.Net.HttpStatusCode.ServiceUnavailable, ServiceUnavailableErrorMessage);
            webExceptionShortDescription.Add(System.Net.HttpStatusCode.InternalServerError, ServiceUnavailableErrorMessage);

            webExceptionMessages = new Dictionary<string, string>();
            webExceptionMessages.Add(DnsExceptionErrorMessageSubstring, DnsErrorMessage);
            webExceptionMessages.Add(SslExceptionErrorMessageSubstring, SslErrorMessage);
            webExceptionMessages.Add(SslExceptionErrorMessageSubstring2, SslErrorMessage);
            webExceptionMessages.Add(ProtocolViolationExceptionErrorMessageSubstring, ProtocolViolationErrorMessage);
            webExceptionMessages.Add(CertificateValidationFailedErrorMessageSubstring, CertificateValidationFailedErrorMessage);
        }

        /// <summary>
        /// Uses the given dictionaries as they are, by reference, with none of the defaults merged
        /// in.
        /// </summary>
        public ErrorMessageFactory(Dictionary<Type, string> exceptionShortDescription, Dictionary<System.Net.HttpStatusCode, string> webExceptionShortDescription, Dictionary<string, string> webExceptionMessages)
        {
            this.exceptionShortDescription = exceptionShortDescription;
            this.webExceptionShortDescription = webExceptionShortDescription;
            this.webExceptionMessages = webExceptionMessages;
        }

        public string GetShortDescription(Exception exception)
        {
            // The web check runs before the type lookup. For example, a DataAccessException for
            // which the searcher returns a WebException with a 404 response gets the not-found
            // text rather than the service text. A DownloadOperationException is excluded and
            // keeps its download title.
            var webException = InnerExceptionSearcher.GetInnerWebException(exception);
            if (webException != null && !(exception is DownloadOperationException))
            {
                return GetShortDescription(webException);
            }
            // Only one level is unwrapped. A TargetInvocationException around an
            // ExeInstallerException gives the installation-failure text, but two nested
            // TargetInvocationExceptions fall to DefaultMessage.
            if (exception is System.Reflection.TargetInvocationException)
            {
                exception = exception.InnerException;
            }
            if (exception == null)
            {
                return DefaultMessage;
            }
            var exceptionType = exception.GetType();
            return GetShortDescription(exceptionType);
        }

        public string GetDetailedDescription(Exception exception, string details)
        {
            // Exception.ToString includes the type, message, inner exceptions and stack trace.
            // Non-empty details go before it on a line of their own.
            if (string.IsNullOrEmpty(details))
            {
                return exception.ToString();
            }
            return details + Environment.NewLine + exception.ToString();
        }

        private string GetShortDescription(System.Net.WebException webException)
        {
            // Response is null when no HTTP reply arrived, e.g. after a name-resolution failure,
            // and then the status table is skipped. Unmapped codes such as 401 also fall through
            // to message matching.
            var response = webException.Response as System.Net.HttpWebResponse;
            if (response != null && webExceptionShortDescription.ContainsKey(response.StatusCode))
            {
                return webExceptionShortDescription[response.StatusCode];
            }

            var message = webException.Message;
            // When the searcher reports an SSL/TLS error and an AuthenticationException is nested,
            // the innermost one's message replaces the web exception's message for matching. That
            // is where the certificate-validation substring can be found.
            var authenticationException = InnerExceptionSearcher.GetInnerMostExceptionOfType<System.Security.Authentication.AuthenticationException>(webException);
            if (InnerExceptionSearcher.CheckIsSslTlsError(webException) && authenticationException != null)
            {
                message = authenticationException.Message;
            }

            if (message != null)
            {
                foreach (var kvpair in webExceptionMessages)
                {
                    if (message.Contains(kvpair.Key))
                    {
                        return kvpair.Value;
                    }
                }
            }

            // A web failure not recognised by status or message is reported as a connectivity
            // failure, never as DefaultMessage.
            return ConnectivityErrorMessage;
        }

        private string GetShortDescription(Type exceptionType)
        {
            if (exceptionShortDescription.ContainsKey(exceptionType))
            {
                return exceptionShortDescription[exceptionType];
            }
            return DefaultMessage;
        }
    }
}
