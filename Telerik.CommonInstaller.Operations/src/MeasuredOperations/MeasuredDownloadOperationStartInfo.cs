using System;
using System.Collections.Generic;
using Telerik.CommonInstaller.Operations.Download;
using Telerik.OperationFramework.Operation;

namespace Telerik.CommonInstaller.Operations.MeasuredOperations
{
    /// <summary>
    /// A download of a release file from its mirrors that is reported, with the file's id, to the
    /// download log.
    /// </summary>
    public class MeasuredDownloadOperationStartInfo : DownloadOperationStartInfo
    {
        public MeasuredDownloadOperationStartInfo(string title, IList<IDownloadMirrorInfo> mirrors, string filePath, long fileSize, Func<string, bool> retryCallback, int fileId)
            : base(title, mirrors, filePath, fileSize, retryCallback)
        {
            this.FileId = fileId;
        }

        public int FileId { get; private set; }

        protected override OperationBase CreateOperation()
        {
            return new MeasuredDownloadOperation(this);
        }
    }
}
