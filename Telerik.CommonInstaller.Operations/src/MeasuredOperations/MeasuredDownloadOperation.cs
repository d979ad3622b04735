using Telerik.CommonInstaller.Operations.Download;

namespace Telerik.CommonInstaller.Operations.MeasuredOperations
{
    /// <summary>
    /// A download that reports each transfer from a mirror to the download log: the start before
    /// it, the end once the file is in.
    /// </summary>
    internal class MeasuredDownloadOperation : DownloadOperation
    {
        private readonly int fileId;

        public MeasuredDownloadOperation(MeasuredDownloadOperationStartInfo startInfo)
            : base(startInfo)
        {
            this.fileId = startInfo.FileId;
        }

        protected override void DownloadFile(IDownloadMirrorInfo mirror)
        {
            var log = DownloadOperationStartInfo.DownloadLog;
            if (log == null)
            {
                base.DownloadFile(mirror);
                return;
            }

            var downloadId = log.LogFileDownloadStart(this.fileId, mirror.ClientId);
            base.DownloadFile(mirror);
            log.LogFileDownloadEnd(downloadId, this.fileId, mirror.ClientId);
        }
    }
}
