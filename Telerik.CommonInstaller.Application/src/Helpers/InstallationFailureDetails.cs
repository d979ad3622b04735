/*
 * Immutable pair of an installation error message and the location of its log. Both are set once
 * in the constructor, which takes the message before the log location.
 */
using System.Management;

namespace Telerik.CommonInstaller.Application.Helpers
{
    public class InstallationFailureDetails
    {
        private string logLocation;
        private string errorMessage;

        public InstallationFailureDetails(string errorMessage, string logLocation)
        {
            this.logLocation = logLocation;
            this.errorMessage = errorMessage;
        }

        public string LogLocation
        {
            get { return logLocation; }
        }

        public string ErrorMessage
        {
            get { return errorMessage; }
        }
    }
}
