/*
 * Creates a download client for one mirror, a target file name and a file size, along with a
 * string-to-bool retry callback.
 */
using System;

using Telerik.CommonInstaller.Operations.Download;

namespace Telerik.CommonInstaller.Operations.Helpers
{
    public interface IRetryingDownloadClientFactory
    {
        IRetryingDownloadClient Create(IDownloadMirrorInfo startInfo, string targetFileName, long fileSize, Func<string, bool> retryCallback);
    }
}
