/*
 * Extends the generic wrap for download operations by also keeping byte counts. It reads them from
 * the cookie's download progress object, and the download tracker sums them across downloads.
 */
using System;
using Telerik.CommonInstaller.Application.DataModel;
using Telerik.CommonInstaller.Application.Helpers.OperationMetadata;
using Telerik.OperationFramework.Interfaces;
using Telerik.OperationFramework.Operation;

namespace Telerik.CommonInstaller.Application.ProgressTracking
{
    public class DownloadOperationWrap : OperationWrap
    {
        public DownloadOperationWrap(IOperationStateCookie cookie, IOperationSequenceCookie sequenceCookie, ProductVersion product)
            : base(cookie, sequenceCookie, product)
        {
            // The base constructor has already rejected tags that are not a TrackableOperationTag,
            // so this cast is valid. Any operation type other than Download throws.
            if (((TrackableOperationTag)cookie.Tag).OperationType != TrackableOperationType.Download)
            {
                throw new InvalidOperationException(
                    string.Format("{0} only supports cookies of type \"TrackableOperationType.Download\".", this.GetType()));
            }

            // Takes the total size up front so the tracker can sum it before the first progress
            // event. BytesReceived starts at 0.
            this.TotalBytesToReceive = ((DownloadOperationProgress)cookie.OperationProgress).TotalBytesToReceive;
        }

        public long BytesReceived { get; private set; }

        public long TotalBytesToReceive { get; private set; }

        protected override void UpdateProgress()
        {
            // Byte counts are refreshed after the base update, so handlers raised by the base
            // property setters still see the previous counts.
            base.UpdateProgress();

            var downloadOperationProgress = this.Cookie.OperationProgress as DownloadOperationProgress;
            if (downloadOperationProgress == null)
            {
                throw new InvalidOperationException(
                    string.Format("{0} only supports tracking operations of type \"{1}\".",
                                  this.GetType(),
                                  typeof(DownloadOperationWrap)));
            }

            // These two properties raise no events of their own.
            this.BytesReceived = downloadOperationProgress.BytesReceived;
            this.TotalBytesToReceive = downloadOperationProgress.TotalBytesToReceive;
        }
    }
}
