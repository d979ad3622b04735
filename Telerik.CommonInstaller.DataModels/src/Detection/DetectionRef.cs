using System.Xml.Serialization;

namespace Telerik.CommonInstaller.DataModels.Detection
{
    /// <summary>
    /// XML reference to a detection by its Id.
    /// </summary>
    public class DetectionRef
    {
        [XmlAttribute]
        public string Id { get; set; }
    }
}
