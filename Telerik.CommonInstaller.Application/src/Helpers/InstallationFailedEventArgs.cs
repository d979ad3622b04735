/*
 * Event payload that hands the error message and log location of a failed installation to
 * subscribers; the details are fixed at construction.
 */
using System;

namespace Telerik.CommonInstaller.Application.Helpers
{
    public class InstallationFailedEventArgs : EventArgs
    {
        private InstallationFailureDetails failureDetails;

        public InstallationFailedEventArgs(InstallationFailureDetails failureDetails)
        {
            this.failureDetails = failureDetails;
        }

        public InstallationFailureDetails FailureDetails
        {
            get { return this.failureDetails; }
        }
    }
}
