/*
 * Exception for product info data that cannot be found. It has no parameterless constructor, so
 * every construction passes a message argument.
 */
using System;

namespace Telerik.CommonInstaller.Application.Exceptions
{
    public class MissingProductInfoDataException : CommonInstallerException
    {
        public MissingProductInfoDataException(String message) : base(message)
        {
        }

        public MissingProductInfoDataException(String message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
