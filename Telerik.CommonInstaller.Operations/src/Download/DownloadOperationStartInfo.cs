using System;
using System.Collections.Generic;
using Telerik.OperationFramework;
using Telerik.OperationFramework.Operation;

namespace Telerik.CommonInstaller.Operations.Download
{
    /// <summary>
    /// Describes the download of one file from a list of mirrors, tried in turn. Two downloads to
    /// the same file path are the same operation.
    /// </summary>
    public class DownloadOperationStartInfo : OperationStartInfoBase
    {
        /// <summary>
        /// retryCallback gets the last error once every mirror failed or the file came corrupt;
        /// true starts the download over, false fails it.
        /// </summary>
        public DownloadOperationStartInfo(string title, IList<IDownloadMirrorInfo> mirrors, string filePath, long fileSize, Func<string, bool> retryCallback)
            : base(title)
        {
            this.Mirrors = mirrors;
            this.FilePath = filePath;
            this.FileSize = fileSize;
            this.RetryCallback = retryCallback;
        }

        /// <summary>
        /// Where the measured and byte-range downloads report to; set once by the application.
        /// </summary>
        public static IDownloadLog DownloadLog { get; set; }

        public IList<IDownloadMirrorInfo> Mirrors { get; private set; }

        public string FilePath { get; private set; }

        /// <summary>
        /// The expected size in bytes, the total of the progress until the server tells another.
        /// </summary>
        public long FileSize { get; private set; }

        public Func<string, bool> RetryCallback { get; private set; }

        protected override OperationBase CreateOperation()
        {
            return new DownloadOperation(this);
        }

        protected override bool EqualTo(object obj)
        {
            var startInfo = obj as DownloadOperationStartInfo;
            return startInfo != null && startInfo.FilePath == this.FilePath;
        }

        protected override int GenerateHashCode()
        {
            return this.FilePath.GetHashCode();
        }
    }
}
