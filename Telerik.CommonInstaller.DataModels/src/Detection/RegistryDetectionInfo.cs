using System.Xml.Serialization;

namespace Telerik.CommonInstaller.DataModels.Detection
{
    /// <summary>
    /// Installed when the registry key exists, or, with a value name, when the value is there and
    /// matches RegistryValueData.
    /// </summary>
    public class RegistryDetectionInfo : DetectionInfoBase
    {
        [XmlAttribute]
        public RegistryType RegistryType { get; set; }

        [XmlAttribute]
        public RegistryPlatform RegistryPlatform { get; set; }

        [XmlAttribute]
        public string RegistryKey { get; set; }

        [XmlAttribute]
        public string RegistryValueName { get; set; }

        [XmlAttribute]
        public string RegistryValueData { get; set; }
    }
}
