using System.Collections.Generic;
using System.Xml.Serialization;

namespace Telerik.CommonInstaller.DataModels.Detection
{
    /// <summary>
    /// Installed when every listed detection is installed. The references are resolved into
    /// DetectionList by InstallerInfoRepository.Initialize.
    /// </summary>
    public class AndListDetectionInfo : DetectionInfoBase
    {
        [XmlElement("DetectionRef")]
        public List<DetectionRef> DetectionRefList { get; set; }

        [XmlIgnore]
        public IList<DetectionInfoBase> DetectionList { get; set; }
    }
}
