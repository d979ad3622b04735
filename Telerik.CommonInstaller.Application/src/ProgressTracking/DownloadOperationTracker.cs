/*
 * Tracks only download wraps and measures progress by bytes rather than by operation count. Each
 * recalculation sums received and total bytes over all tracked downloads, converts them to
 * megabytes, and derives the percentage from their ratio. The megabyte figures and the percentage
 * each raise the base ProgressChanged event when they change. The progress text joins the live
 * progress messages of running downloads instead of their titles.
 */
using System;
using System.Linq;
using System.Text;

namespace Telerik.CommonInstaller.Application.ProgressTracking
{
    internal class DownloadOperationTracker : OperationTracker
    {
        /// <summary>
        /// Bytes per megabyte, so 1,048,576 bytes convert to 1.0.
        /// </summary>
        private const double MByteSize = 1024 * 1024;
        private double megabytesReceived;
        private double totalMegabytesToDownload;

        public double MegabytesReceived
        {
            get
            {
                return this.megabytesReceived;
            }
            private set
            {
                if (this.megabytesReceived == value)
                {
                    return;
                }

                this.megabytesReceived = value;
                this.RaiseProgressChanged();
            }
        }

        public double TotalMegabytesToReceive
        {
            get
            {
                return this.totalMegabytesToDownload;
            }
            private set
            {
                if (this.totalMegabytesToDownload == value)
                {
                    return;
                }

                this.totalMegabytesToDownload = value;
                this.RaiseProgressChanged();
            }
        }

        public override void Add(OperationWrap operationWrap)
        {
            // Rejects any wrap that is not a DownloadOperationWrap, because every sum in this
            // class casts each tracked operation to that type.
            if (!(operationWrap is DownloadOperationWrap))
            {
                throw new InvalidOperationException(
                    string.Format("{0} only supports tracking operations of type \"{1}\".",
                                  this.GetType(),
                                  typeof(DownloadOperationWrap)));
            }

            base.Add(operationWrap);
        }

        protected override void UpdateProgressPercentage()
        {
            // The base call computes the percentage first, so the zero check in
            // CalculateProgressPercentage reads the total stored by the previous update. On the
            // first update that total is still 0, and the percentage comes out as 0.
            base.UpdateProgressPercentage();

            this.MegabytesReceived = this.Operations.Sum(o => ((DownloadOperationWrap)o).BytesReceived) / MByteSize;
            this.TotalMegabytesToReceive = this.Operations.Sum(o => ((DownloadOperationWrap)o).TotalBytesToReceive) / MByteSize;
        }

        protected override double CalculateProgressPercentage()
        {
            lock (this.RunningOperationsLock)
            {
                if (this.TotalMegabytesToReceive == 0.0)
                {
                    return 0.0;
                }

                double megabytesReceived = this.Operations.Sum(o => ((DownloadOperationWrap)o).BytesReceived) / MByteSize;
                double totalMegabytesToReceive = this.Operations.Sum(o => ((DownloadOperationWrap)o).TotalBytesToReceive) / MByteSize;

                // Example: 5 MB received of 20 MB in total gives 5 / 20 * 100 = 25.
                double downloadrogressPercentage = (megabytesReceived / totalMegabytesToReceive) * 100;

                return downloadrogressPercentage;
            }
        }

        protected override string AggregateProgressMessages()
        {
            lock (this.RunningOperationsLock)
            {
                // Returns null when nothing is running, so the base message logic can show no
                // text.
                if (this.RunningOperations.Count == 0)
                {
                    return null;
                }
                var progressMessageBuilder = new StringBuilder();

                foreach (OperationWrap operationWrap in this.RunningOperations)
                {
                    progressMessageBuilder.Append(operationWrap.ProgressMessage);
                    progressMessageBuilder.Append(", ");
                }
                // Drops the trailing separator, so messages A and B become "A, B".
                progressMessageBuilder.Remove(progressMessageBuilder.Length - 2, 2);
                return progressMessageBuilder.ToString();
            }
        }
    }
}
