/*
 * Base exception for installer errors. Both shorter constructors chain to the
 * message-and-inner-exception one and pass null for what they omit.
 */
using System;

namespace Telerik.CommonInstaller.Application.Exceptions
{
    public class CommonInstallerException : Exception
    {
        public CommonInstallerException()
            : this(null, null)
        {
        }

        public CommonInstallerException(string message)
            : this(message, null)
        {
        }

        public CommonInstallerException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
