using System;
using Telerik.OperationFramework.Interfaces;
using Telerik.OperationFramework.Operation;

namespace Telerik.OperationFramework
{
	/// <summary>
	/// Encapsulates the state of an operation, i.e. success information, progress, any objects it may require, etc.
	/// </summary>
	public class OperationStateCookie : IOperationStateCookie, IDisposable
	{
		/// <summary>
		/// Backed by a private delegate field; with ActionOperation, handlers may be called on a
		/// thread pool thread.
		/// </summary>
		public event EventHandler OperationStateChanged
		{
			add
			{
				this.operationStateChanged += value;
			}
			remove
			{
				this.operationStateChanged -= value;
			}
		}

		public event EventHandler OperationProgressChanged
		{
			add
			{
				this.operationProgressChanged += value;
			}
			remove
			{
				this.operationProgressChanged -= value;
			}
		}

		/// <summary>
		/// Setting raises OperationStateChanged every time, even when the value is unchanged.
		/// </summary>
		public virtual OperationState OperationState
		{
			get
			{
				return this.operationState;
			}
			set
			{
				this.operationState = value;
				this.RaiseOperationStateChanged();
			}
		}

		public OperationProgress OperationProgress
		{
			get
			{
				return this.operationProgress;
			}
			// Changed only through the operation's ProgressChanged event.
			private set
			{
				this.operationProgress = value;
				this.RaiseOperationProgressChanged();
			}
		}

		public ErrorDetails ErrorDetails { get; private set; }

		public string OperationTitle
		{
			get { return this.operationTitle; }
		}

		public object Tag { get; set; }

		/// <summary>
		/// Raises the <see cref="OperationProgressChanged"/> event.
		/// </summary>
		private void RaiseOperationProgressChanged()
		{
			if (this.operationProgressChanged != null)
			{
				this.operationProgressChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Raises the OperationStateChanged event.
		/// </summary>
		private void RaiseOperationStateChanged()
		{
			if (this.operationStateChanged != null)
			{
				this.operationStateChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Progress starts as the operation's InitialProgress, which may be null. Setting Pending
		/// last raises OperationStateChanged, but no handler can be attached yet.
		/// </summary>
		public OperationStateCookie(string operationTitle, OperationBase operation)
		{
			this.operation = operation;
			this.operationProgress = operation.InitialProgress;
			this.operationTitle = operationTitle;

			this.operation.Started += new EventHandler(operation_Started);
			this.operation.Suspended += new EventHandler(operation_Suspended);
			this.operation.Completed += new EventHandler<EventArgs>(operation_Completed);
			this.operation.Cancelled += new EventHandler<EventArgs>(operation_Canceled);
			this.operation.Failed += new EventHandler<OperationFailedEventArgs>(operation_Failed);
			this.operation.ProgressChanged += new EventHandler<ProgressChangedEventArgs>(operation_ProgressChanged);

			// set pending state to OperationStateCookie, since it has just been created.
			this.OperationState = OperationState.Pending;
		}

		/// <summary>
		/// Detaches from the operation's events. Called automatically once the operation completes,
		/// fails or is cancelled, after the final state is set, so that last change is still
		/// raised.
		/// </summary>
		public virtual void Dispose()
		{
			this.operation.Started -= new EventHandler(operation_Started);
			this.operation.Completed -= new EventHandler<EventArgs>(operation_Completed);
			this.operation.Cancelled -= new EventHandler<EventArgs>(operation_Canceled);
			this.operation.Failed -= new EventHandler<OperationFailedEventArgs>(operation_Failed);
			this.operation.ProgressChanged -= new EventHandler<ProgressChangedEventArgs>(operation_ProgressChanged);           
		}

		/// <summary>
		/// Called when the operation is started.
		/// </summary>
		/// <param name="sender">Object that raised the event.</param>
		/// <param name="e">Event args.</param>
		private void operation_Started(object sender, EventArgs e)
		{
			this.OperationState = OperationState.Running;
		}

		/// <summary>
		/// Called when the operation is suspended.
		/// </summary>
		/// <param name="sender">Object that raised the event.</param>
		/// <param name="e">Event args.</param>
		private void operation_Suspended(object sender, EventArgs e)
		{
			this.OperationState = OperationState.Suspended;
		}

		/// <summary>
		/// Called when the operation is completed.
		/// </summary>
		/// <param name="sender">Object that raised the event.</param>
		/// <param name="e">Event args.</param>
		private void operation_Completed(object sender, EventArgs e)
		{
			this.OperationState = OperationState.Completed;
			this.Dispose();
		}

		/// <summary>
		/// Called when the operation is failed.
		/// </summary>
		/// <param name="sender">Object that raised the event.</param>
		/// <param name="e">Event args.</param>
		private void operation_Failed(object sender, OperationFailedEventArgs e)
		{
			// Error details are stored before the state changes so handlers reacting to Failed can
			// read them.
			this.ErrorDetails = e.ErrorDetails;
			this.OperationState = OperationState.Failed;
			this.Dispose();
		}

		/// <summary>
		/// Called when the operation is cancelled.
		/// </summary>
		/// <param name="sender">Object that raised the event.</param>
		/// <param name="e">Event args.</param>
		private void operation_Canceled(object sender, EventArgs e)
		{
			this.OperationState = OperationState.Cancelled;
			this.Dispose();
		}

		private void operation_ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			this.OperationProgress = e.Progress;
		}

		/// <summary>
		/// Gets the reference to the operation.
		/// </summary>
		protected OperationBase Operation
		{
			get
			{
				return this.operation;
			}
		}

		private EventHandler operationStateChanged;
		private EventHandler operationProgressChanged;

		private OperationProgress operationProgress;
		private OperationState operationState;
		private OperationBase operation;

		private string operationTitle;
	}
}
