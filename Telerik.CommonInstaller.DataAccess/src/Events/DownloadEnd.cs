/*
 * Telemetry event for the end of a file download. At construction it copies the product, release,
 * download option and file identifiers from the file, with FileId exposed as ArtifactId, plus a
 * status string and the elapsed whole seconds. Its public properties are what the JSON serializer
 * writes inside the LogEvent envelope.
 */
using System;
using Telerik.CommonInstaller.DataModels;

namespace Telerik.CommonInstaller.DataAccess.Events
{
    public class DownloadEnd : ILogEvent
    {
        public DownloadEnd(DownloadOptionFile file, string status, int elapsedSeconds)
        {
            ProductId = file.ProductId;
            ReleaseId = file.ReleaseId;
            DownloadOptionId = file.DownloadOptionId;
            ArtifactId = file.FileId;
            Status = status;
            ElapsedSeconds = elapsedSeconds;
        }

        public int ProductId { get; private set; }
        public Guid ReleaseId { get; private set; }
        public Guid DownloadOptionId { get; private set; }
        public Guid ArtifactId { get; private set; }
        public string Status { get; private set; }
        public int ElapsedSeconds { get; private set; }

        public string GetLogType()
        {
            return "DownloadEnd";
        }
    }
}
