/*
 * Describes a website download that cannot change after construction. It holds a product code,
 * version, numeric file id, license type and an optional release file, all set once in the
 * constructor behind private setters. It has no parameterless constructor, so XmlSerializer cannot
 * create it.
 */
namespace Telerik.CommonInstaller.DataModels
{
    public class TelerikWebsiteDownloadSourceKind : DownloadSourceKind
    {
        /// <summary>
        /// Nothing is validated: a null productCode, a null file or a fileId of 0 is stored as
        /// given.
        /// </summary>
        public TelerikWebsiteDownloadSourceKind(string productCode, string version, int fileId, DownloadOptionFile file, LicenseType licenseType)
        {
            this.File = file;
            this.ProductCode = productCode;
            this.Version = version;
            this.ProductFileId = fileId;
            this.LicenseType = licenseType;
        }

        public string ProductCode
        {
            get;
            private set;
        }

        public string Version
        {
            get;
            private set;
        }

        public int ProductFileId
        {
            get;
            private set;
        }

        public LicenseType LicenseType
        {
            get;
            private set;
        }

        /// <summary>
        /// The release file of the new download system; null for the older one.
        /// </summary>
        public DownloadOptionFile File
        {
            get;
            private set;
        }
    }
}
