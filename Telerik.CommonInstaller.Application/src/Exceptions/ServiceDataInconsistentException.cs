/*
 * Internal exception with the three standard constructors; ErrorMessageFactory maps this type to
 * the same short title as DataAccessException.
 */
using System;

namespace Telerik.CommonInstaller.Application.Exceptions
{
    internal class ServiceDataInconsistentException : Exception
    {
        public ServiceDataInconsistentException()
        {

        }

        public ServiceDataInconsistentException(string message)
            : base(message)
        {

        }

        public ServiceDataInconsistentException(string message, Exception innerException)
            : base(message, innerException)
        {

        }
    }
}
