/*
 * Carries an exception to error event handlers, along with two writable flags, ShouldRetry and
 * Handled, that handlers may set; both start false.
 */
using System;

namespace Telerik.CommonInstaller.Application.Exceptions
{
    public class ErrorEventArgs : EventArgs
    {
        public ErrorEventArgs(Exception e)
        {
            this.Exception = e;
        }

        public Exception Exception
        {
            get;
            private set;
        }

        public bool ShouldRetry
        {
            get;
            set;
        }

        public bool Handled
        {
            get;
            set;
        }
    }
}
