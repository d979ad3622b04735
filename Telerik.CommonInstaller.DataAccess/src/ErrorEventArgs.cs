using System;

namespace Telerik.CommonInstaller.DataAccess
{
	/// <summary>
	/// Represents an error event arguments
	/// </summary>
	public class ErrorEventArgs : EventArgs
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ErrorEventArgs"/> object
		/// </summary>
		public ErrorEventArgs(Exception e)
		{
			// The exception is set once here and is read-only afterwards.
			this.Exception = e;
		}

		/// <summary>
		/// Gets the exception
		/// </summary>
		public Exception Exception { get; private set; }

		/// <summary>
		/// Gets or sets whether the event should be retried
		/// </summary>
		public bool ShouldRetry { get; set; }


		/// <summary>
		/// Gets or sets whether the event was handled
		/// </summary>
		public bool Handled { get; set; }
	}
}
