using System.Xml.Serialization;

namespace Telerik.CommonInstaller.DataModels.Detection
{
    /// <summary>
    /// Installed when the referred detection is not. The reference is resolved into Detection by
    /// InstallerInfoRepository.Initialize.
    /// </summary>
    public class NotDetectionInfo : DetectionInfoBase
    {
        [XmlElement("DetectionRef")]
        public DetectionRef DetectionRef { get; set; }

        [XmlIgnore]
        public DetectionInfoBase Detection { get; set; }
    }
}
