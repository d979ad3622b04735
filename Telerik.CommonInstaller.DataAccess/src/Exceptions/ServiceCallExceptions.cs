/*
 * Three exception types, each carrying the URL of a failed service call and exposing it through
 * IServiceCallException, so UrlRetriever can read it from anywhere in a chain.
 */
using System;
using Telerik.CommonInstaller.Logging;
using System.Net;

namespace Telerik.CommonInstaller.DataAccess.Exceptions
{
    public class DataAccessException : ApplicationException, IServiceCallException
    {
        public DataAccessException(string message, string url, Exception innerException)
            : base(message, innerException)
        {
            Url = url;
        }

        public string Url { get; private set; }
    }


    public class RestWebException : WebException, IServiceCallException
    {
        /// <summary>
        /// The URL doubles as the message, and the status and response are copied from the wrapped
        /// WebException, so callers can still read the HTTP response.
        /// </summary>
        public RestWebException(string url, WebException innerException)
            : base(url, innerException, innerException.Status, innerException.Response)
        {
            Url = url;
        }

        public string Url { get; private set; }
    }

    public class ServiceCallException : Exception, IServiceCallException
    {
        public ServiceCallException(string url, Exception innerException)
            : base(url, innerException)
        {
            Url = url;
        }

        public string Url { get; private set; }
    }
}
