using System;
using Telerik.OperationFramework.Operation;

namespace Telerik.OperationFramework.Operation
{
    /// <summary>
    /// Encapsulates operation execution errors.
    /// </summary>
    public class ErrorDetails
    {
		/// <summary>
		/// Initializes new instance of the ErrorDetails class.
		/// </summary>
		/// <param name="exception">Exception that caused the error</param>
		public ErrorDetails(Exception exception)
			: this(exception, null, null, null)
		{
        }

		/// <summary>
		/// Initializes new instance of the ErrorDetails class.
		/// </summary>
		/// <param name="exception">Exception that caused the error</param>
		/// <param name="details">Error details</param>
		public ErrorDetails(Exception exception, string details)
			: this(exception, null, details, null)
		{
        }

		/// <summary>
		/// Initializes new instance of the ErrorDetails class.
		/// </summary>
		/// <param name="shortDescription">Short description of the error</param>
		/// <param name="details">Error details</param>
		public ErrorDetails(string shortDescription, string details)
			: this(null, shortDescription, details, null)
		{
        }

		/// <summary>
		/// Initializes new instance of the ErrorDetails class.
		/// </summary>
		/// <param name="shortDescription">Short description of the error</param>
		/// <param name="details">Error details</param>
		/// <param name="logFilePath">Path to the file to which the error information will be logged</param>
		public ErrorDetails(string shortDescription, string details, string logFilePath)
			: this(null, shortDescription, details, logFilePath)
		{
        }

		/// <summary>
		/// All public constructors funnel here. Fields a constructor does not take stay null, so an
		/// exception-based error has no log path and a description-based one has no Exception.
		/// </summary>
		private ErrorDetails(Exception exception, string shortDescription, string details, string logFilePath)
		{
			this.Exception = exception;
			this.ShortDescription = shortDescription;
			this.Details = details;
			this.LogFilePath = logFilePath;
        }

		/// <summary>
		/// Gets the exception that caused the error.
		/// </summary>
        public Exception Exception { get; private set; }

		/// <summary>
		/// Gets the short description of the error.
		/// </summary>
        public string ShortDescription { get; private set; }

		/// <summary>
		/// Gets the error details.
		/// </summary>
        public string Details { get; private set; }

		/// <summary>
		/// Gets the path to the log file.
		/// </summary>
        public string LogFilePath { get; private set; }
    }
}
