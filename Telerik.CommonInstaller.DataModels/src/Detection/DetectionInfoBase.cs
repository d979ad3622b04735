using System.Xml.Serialization;

namespace Telerik.CommonInstaller.DataModels.Detection
{
    /// <summary>
    /// A check of whether something is installed, read from the catalogue's Detections list by its
    /// element name; other entries refer to it by Id.
    /// </summary>
    public abstract class DetectionInfoBase
    {
        [XmlAttribute]
        public string Id { get; set; }

        [XmlAttribute]
        public string Name { get; set; }
    }
}
