/*
 * Event data for a failed install action, carrying the error report that describes the failure.
 */
using System;
using Telerik.CommonInstaller.Application.ErrorReports;

namespace Telerik.CommonInstaller.Application.Actions
{
    public class ActionFailedEventArgs : EventArgs
    {
        public ActionFailedEventArgs(IErrorReport report)
        {
            ErrorReport = report;
        }

        public IErrorReport ErrorReport { get; private set; }
    }
}
