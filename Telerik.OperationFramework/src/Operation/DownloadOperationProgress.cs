/*
 * Extends percentage progress with raw byte counts; the percentage is passed in separately and is
 * neither computed from nor checked against BytesReceived and TotalBytesToReceive.
 */
namespace Telerik.OperationFramework.Operation
{
	/// <summary>
	/// Encapsulates download progress.
	/// </summary>
	public class DownloadOperationProgress : DeterminateOperationProgress
	{
		public DownloadOperationProgress(string progressMessage, int progressPercentage, long bytesReceived, long totalBytesToReceive) : base(progressMessage, progressPercentage)
		{
			this.BytesReceived = bytesReceived;
			this.TotalBytesToReceive = totalBytesToReceive;
		}

        public long BytesReceived { get; private set; }

        public long TotalBytesToReceive { get; private set; }
    }
}
