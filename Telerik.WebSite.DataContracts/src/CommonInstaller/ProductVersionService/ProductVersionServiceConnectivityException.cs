/*
 * Exception type that ProductVersionServiceWrapper throws when a service call fails to connect and
 * is not retried.
 */
using System;

namespace Telerik.CommonInstaller.ProductVersionService
{   
    public class ProductVersionServiceConnectivityException : Exception
    {
        public ProductVersionServiceConnectivityException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
