using System;

namespace Telerik.CommonInstaller.DataModels
{
    /// <summary>
    /// A published release of a product. DownloadType is Free, Purchased or Trial; DevelopmentStage
    /// is a DevelopmentStage name. Two releases with the same ReleaseId are equal, so the public and
    /// purchased lists merge without repeats.
    /// </summary>
    public class Release
    {
        public Guid ReleaseId { get; set; }

        public string ProductCode { get; set; }

        public ReleaseVersion Version { get; set; }

        public string DevelopmentStage { get; set; }

        public DateTime ReleaseDate { get; set; }

        public string DownloadType { get; set; }

        public Guid DownloadOptionId { get; set; }

        public DownloadFile[] Files { get; set; }

        public override bool Equals(object obj)
        {
            var other = obj as Release;
            return other != null && other.ReleaseId == this.ReleaseId;
        }

        public override int GetHashCode()
        {
            return this.ReleaseId.GetHashCode();
        }
    }

    /// <summary>
    /// The version of a release as shown to users, such as "2024.1.123".
    /// </summary>
    public class ReleaseVersion
    {
        public string Title { get; set; }
    }

    /// <summary>
    /// A file of a release; UserData holds the MSI metadata XML, and Hash names the file for its
    /// download link.
    /// </summary>
    public class DownloadFile
    {
        public Guid Id { get; set; }

        public Guid ReleaseId { get; set; }

        public string Hash { get; set; }

        public string Name { get; set; }

        public long Size { get; set; }

        public string UserData { get; set; }

        public string[] Tags { get; set; }
    }
}
