/*
 * Telemetry event for the start of a download. At construction it copies the product, release,
 * download option and file identifiers from the file, with FileId exposed as ArtifactId.
 */
using System;
using Telerik.CommonInstaller.DataModels;

namespace Telerik.CommonInstaller.DataAccess.Events
{
    public class DownloadStart : ILogEvent
    {
        public DownloadStart(DownloadOptionFile file)
        {
            ProductId = file.ProductId;
            ReleaseId = file.ReleaseId;
            DownloadOptionId = file.DownloadOptionId;
            ArtifactId = file.FileId;
        }

        public int ProductId { get; private set; }
        public Guid ReleaseId { get; private set; }
        public Guid DownloadOptionId { get; private set; }
        public Guid ArtifactId { get; private set; }

        public string GetLogType()
        {
            return "DownloadStart";
        }
    }
}
