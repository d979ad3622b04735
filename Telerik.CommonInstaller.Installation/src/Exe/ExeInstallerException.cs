/*
 * Exception that ExeInstaller throws when starting or waiting for the installer process fails,
 * carrying the executed command text and the underlying exception.
 */
namespace Telerik.CommonInstaller.Installation.Exe
{
    using System;

    /// <summary>
    /// Exceptions thrown by the <see cref="ExeInstaller"/> class.
    /// </summary>
    public class ExeInstallerException : Exception
    {
        public ExeInstallerException()
        {
        }

        public ExeInstallerException(string message)
            : base(message)
        {
        }

        public ExeInstallerException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
