using System;
using Telerik.CommonInstaller.DataModels;
using Telerik.OperationFramework.Operation;

namespace Telerik.CommonInstaller.Operations.Download
{
    /// <summary>
    /// Describes the download of a release file from a CDN in HTTP byte ranges; the file must have
    /// the release's SHA1 hash.
    /// </summary>
    public class ByteRangeDownloadOperationStartInfo : DownloadOperationStartInfo
    {
        public ByteRangeDownloadOperationStartInfo(string title, ICdnMirrorInfo mirror, string filePath, long fileSize, DownloadOptionFile file, Func<string, bool> retryOnHashMismatch)
            : base(title, new IDownloadMirrorInfo[] { mirror }, filePath, fileSize, retryOnHashMismatch)
        {
            this.File = file;
        }

        public DownloadOptionFile File { get; private set; }

        protected override OperationBase CreateOperation()
        {
            return new ByteRangeDownloadOperation(this);
        }
    }
}
