/*
 * A package that can be serialized to XML. Its source is read from a FileSource or DownloadInfo
 * element, and InstallerRef names an installer by id. Installer is not serialized and stays null
 * until something assigns it.
 */
using Telerik.CommonInstaller.DataModels.Interfaces;
using System.Xml.Serialization;

namespace Telerik.CommonInstaller.DataModels
{
    public class InstallPackage: IInstallPackage
    {
        [XmlAttribute]
        public string Id
        {
            get;
            set;
        }

        /// <summary>
        /// On read, the element name picks FileSourceInfo or DownloadSourceInfo. On write, the
        /// runtime type picks the element name.
        /// </summary>
        [XmlElement("FileSource", typeof(FileSourceInfo))]
        [XmlElement("DownloadInfo", typeof(DownloadSourceInfo))]
        public SourceInfoBase SourceInfo
        {
            get;
            set;
        }

        [XmlAttribute]
        public string InstallerRef
        {
            get;
            set;
        }

        [XmlIgnore]
        public IInstallerInfo Installer
        {
            get;
            set;
        }
    }
}
