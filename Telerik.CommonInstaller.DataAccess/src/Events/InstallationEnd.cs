/*
 * Telemetry event for the end of an installation. It holds the same file identifiers as the
 * download events, with FileId as ArtifactId, plus the license JSON, a status string and the
 * elapsed seconds. The JObject is stored as given, so it serializes as nested JSON inside the
 * event.
 */
using System;
using Newtonsoft.Json.Linq;
using Telerik.CommonInstaller.DataModels;

namespace Telerik.CommonInstaller.DataAccess.Events
{
    public class InstallationEnd : ILogEvent
    {
        public InstallationEnd(DownloadOptionFile file, JObject licenseInfo, string status, int elapsedSeconds)
        {
            ProductId = file.ProductId;
            ReleaseId = file.ReleaseId;
            DownloadOptionId = file.DownloadOptionId;
            ArtifactId = file.FileId;
            LicenseInfo = licenseInfo;
            Status = status;
            ElapsedSeconds = elapsedSeconds;
        }

        public int ProductId { get; private set; }
        public Guid ReleaseId { get; private set; }
        public Guid DownloadOptionId { get; private set; }
        public Guid ArtifactId { get; private set; }
        public JObject LicenseInfo { get; private set; }
        public string Status { get; private set; }
        public int ElapsedSeconds { get; private set; }

        public string GetLogType()
        {
            return "InstallationEnd";
        }
    }
}
