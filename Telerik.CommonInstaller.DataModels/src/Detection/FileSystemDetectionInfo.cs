using System.Xml.Serialization;

namespace Telerik.CommonInstaller.DataModels.Detection
{
    /// <summary>
    /// Installed when the file exists and, if MinimumVersion is set, its version is at least that.
    /// </summary>
    public class FileSystemDetectionInfo : DetectionInfoBase
    {
        [XmlAttribute]
        public string FilePath { get; set; }

        [XmlAttribute]
        public string MinimumVersion { get; set; }
    }
}
