using Telerik.CommonInstaller.DataModels;

namespace Telerik.CommonInstaller.Operations.Download
{
    /// <summary>
    /// Reports downloads to the vendor's download statistics. The application layer implements it
    /// over its service client and sets DownloadOperationStartInfo.DownloadLog; while that is
    /// null, nothing is reported.
    /// </summary>
    public interface IDownloadLog
    {
        /// <summary>
        /// A measured download from a release mirror; returns the id the end report refers to.
        /// </summary>
        int LogFileDownloadStart(int productFileId, int clientId);

        void LogFileDownloadEnd(int downloadId, int productFileId, int clientId);

        /// <summary>
        /// A byte-range download of a release file.
        /// </summary>
        void LogFileDownloadStart(DownloadOptionFile file);

        /// <summary>
        /// Status is Completed or Failed.
        /// </summary>
        void LogFileDownloadEnd(DownloadOptionFile file, string status, int elapsedSeconds);
    }
}
