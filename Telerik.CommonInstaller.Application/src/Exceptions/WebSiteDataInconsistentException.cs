/*
 * Internal exception for inconsistent web site data. It derives directly from Exception, not
 * CommonInstallerException, and ExceptionMessageHelper maps it to the service error message.
 */
using System;

namespace Telerik.CommonInstaller.Application.Exceptions
{
    internal class WebSiteDataInconsistentException : Exception
    {
        public WebSiteDataInconsistentException()
        {
        }

        public WebSiteDataInconsistentException(string message)
            : base(message)
        {
        }

        public WebSiteDataInconsistentException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
