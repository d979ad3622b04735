using System;

namespace Telerik.CommonInstaller.Operations.Download
{
    /// <summary>
    /// Raised by a retrying download client while its transfer progresses.
    /// </summary>
    public class DownloadProgressEventArgs : EventArgs
    {
    }
}
