/*
 * Walks exception chains through InnerException to find particular exceptions and to detect
 * SSL/TLS failures. Each search is recursive: some return the outermost match, one returns the
 * innermost match, and one returns the deepest exception of any type. The SSL/TLS check finds the
 * first WebException in the chain and looks for the SSL/TLS text in its message, ignoring case.
 */
using System;
using System.Net;

namespace Telerik.CommonInstaller.DataAccess.Exceptions
{
    public class InnerExceptionSearcher
    {        
        private const string SslExceptionErrorMessageSubstring = "SSL/TLS";

        /// <summary>
        /// Follows InnerException until it is null, so an exception with no inner exception is
        /// returned as itself.
        /// </summary>
        public static Exception GetInnerMostException(Exception e)
        {
            if (e.InnerException == null)
            {
                return e;
            }

            return GetInnerMostException(e.InnerException);
        }

        /// <summary>
        /// Returns the outermost WebException, so a RestWebException that wraps another
        /// WebException is returned before its inner one; returns null if the chain has none.
        /// </summary>
        public static WebException GetInnerWebException(Exception exception)
        {
            if (exception is WebException)
            {
                return (WebException) exception;
            }

            if (exception.InnerException == null)
            {
                return null;
            }

            return GetInnerWebException(exception.InnerException);
        }

        /// <summary>
        /// Returns the first match from the outside in, or null once the chain ends without a
        /// match.
        /// </summary>
        public static Exception GetFirstInnerExceptionOfType<TException>(Exception e)
        {
            if (e == null)
            {
                return null;
            }

            if (e is TException)
            {
                return e;
            }

            return GetFirstInnerExceptionOfType<TException>(e.InnerException);
        }

        /// <summary>
        /// The deepest match wins: for A of type T wrapping B of type T, the inner search finds B,
        /// so B is returned. An outer node is returned only when nothing below it matches.
        /// </summary>
        public static Exception GetInnerMostExceptionOfType<TException>(Exception e)
        {
            if (e == null)
            {
                return null;
            }

            if (GetInnerMostExceptionOfType<TException>(e.InnerException) == null)
            {
                if (e is TException)
                {
                    return e;
                }
            }

            return GetInnerMostExceptionOfType<TException>(e.InnerException);
        }

        public static bool CheckSslTlsErrorExists(Exception[] exceptions)
        {
            foreach (var exception in exceptions)
            {
                if (CheckIsSslTlsError(exception))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// A WebException must appear somewhere in the chain, and the SSL/TLS text is checked
        /// on that WebException's message.
        /// </summary>
        public static bool CheckIsSslTlsError(Exception exception)
        {
            var webException = GetInnerWebException(exception);

            if (webException != null  && CheckIsSslTlsException(webException))
            {
                return true;
            }

            return false;
        }

        private static bool CheckIsSslTlsException(Exception exception)
        {
            if (exception.Message.IndexOf(SslExceptionErrorMessageSubstring, StringComparison.InvariantCultureIgnoreCase) != -1)
            {
                return true;
            }

            return false;
        }
    }
}
