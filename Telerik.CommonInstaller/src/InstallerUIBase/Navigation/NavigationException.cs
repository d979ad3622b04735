/*
 * Exception whose StackTrace returns a trace string given at construction, so a navigation error
 * can report the trace of the exception it wraps.
 */
namespace Telerik.CommonInstaller.InstallerUIBase.Navigation
{
    using System;

    public class NavigationException : Exception
    {
        private readonly string stackTrace;

        public NavigationException(string message, string stackTrace)
            : base(message)
        {
            this.stackTrace = stackTrace;
        }

        public override string StackTrace
        {
            get
            {
                return this.stackTrace;
            }
        }
    }
}
