using System;

namespace Telerik.CommonInstaller.DataModels
{
    /// <summary>
    /// A release file chosen for download, with the ids that its download link, licence and
    /// tracking events need.
    /// </summary>
    public class DownloadOptionFile
    {
        public int ProductId { get; set; }

        public Guid FileId { get; set; }

        public string Hash { get; set; }

        public string Name { get; set; }

        public Guid ReleaseId { get; set; }

        public Guid DownloadOptionId { get; set; }
    }
}
