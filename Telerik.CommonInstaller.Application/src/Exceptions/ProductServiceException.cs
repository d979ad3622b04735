/*
 * Installer exception for product service failures. It is not a key in ExceptionMessageHelper's
 * map, so crash reports give it the generic short description.
 */
using System;

namespace Telerik.CommonInstaller.Application.Exceptions
{
    public class ProductServiceException : CommonInstallerException
    {
        public ProductServiceException(string message)
            : base(message)
        {
        }

        public ProductServiceException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
