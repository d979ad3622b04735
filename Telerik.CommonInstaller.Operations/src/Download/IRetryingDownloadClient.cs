/*
 * Asynchronous download client contract: callers start or cancel the download and follow its
 * progress and completion through the two events.
 */
using System;
using System.ComponentModel;

namespace Telerik.CommonInstaller.Operations.Download
{
    public interface IRetryingDownloadClient
    {
        event EventHandler<AsyncCompletedEventArgs> DownloadFileCompleted;
        event EventHandler<DownloadProgressEventArgs> DownloadProgressChanged;
        void CancelDownloadAsync();
        void Dispose();
        void StartDownloadAsync();
    }
}
