/*
 * Exception type for installation service failures, with the three usual constructors: none, a
 * message, or a message plus an inner exception.
 */
using System;

namespace Telerik.CommonInstaller.Application.Services
{
    public class InstallationServiceException : System.Exception
    {
        public InstallationServiceException() : base()
        {
        }

        public InstallationServiceException(string message) : base(message)
        {
        }

        public InstallationServiceException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
