using Telerik.CommonInstaller.DataAccess;
using Telerik.CommonInstaller.DataModels;
using Telerik.CommonInstaller.Operations.Download;

namespace Telerik.CommonInstaller.Application.Helpers
{
    /// <summary>
    /// Reports the downloads of release files to the product version service: those from the
    /// older download system's mirrors by file id, those of the downloads service by file.
    /// </summary>
    public class MeasuredDownloadLog : IDownloadLog
    {
        public int LogFileDownloadStart(int productFileId, int clientId)
        {
            var wrapper = ProductVersionServiceWrapper.Instance;
            return wrapper.LogFileDownloadStart(productFileId, clientId, wrapper.CanAccessAmazon);
        }

        public void LogFileDownloadEnd(int downloadId, int productFileId, int clientId)
        {
            var wrapper = ProductVersionServiceWrapper.Instance;
            wrapper.LogFileDownloadEnd(downloadId, productFileId, clientId, wrapper.CanAccessAmazon);
        }

        public void LogFileDownloadStart(DownloadOptionFile file)
        {
            ProductVersionServiceWrapper.Instance.LogFileDownloadStartAsync(file);
        }

        public void LogFileDownloadEnd(DownloadOptionFile file, string status, int elapsedSeconds)
        {
            ProductVersionServiceWrapper.Instance.LogFileDownloadEndAsync(file, status, elapsedSeconds);
        }
    }
}
