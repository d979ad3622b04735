/*
 * Event data holding one integer download progress value, fixed by the constructor and read-only
 * to handlers.
 */
using System;

namespace Telerik.CommonInstaller.Application.Helpers
{
    public class DownloadProgressEventArgs : EventArgs
    {
        public DownloadProgressEventArgs(int downloadProgress)
        {
            this.DownloadProgress = downloadProgress;
        }

        public int DownloadProgress { get; private set; }
    }
}
