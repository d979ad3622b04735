/*
 * One exception type for failed installation checks, keeping the underlying error as the inner
 * exception.
 */
using System;

namespace Telerik.CommonInstaller.Detection
{
    public class InstallationDetectorException : Exception
    {
        public InstallationDetectorException(string message) : base(message)
        { }

        public InstallationDetectorException(string message, Exception innerException) : base(message, innerException)
        { }
    }
}
