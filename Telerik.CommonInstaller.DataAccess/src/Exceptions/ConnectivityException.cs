/*
 * Exception for a failed connection that also records the URL involved and exposes it through
 * IServiceCallException, so UrlRetriever can report it.
 */
using System;
using Telerik.CommonInstaller.Logging;

namespace Telerik.CommonInstaller.DataAccess.Exceptions
{
    public class ConnectivityException : Exception, IServiceCallException
    {
        public ConnectivityException(string message, string url, Exception innerException)
            : base( message, innerException)
        {
            Url = url;
        }

        public string Url { get; private set; }
    }
}
