using System.Xml.Serialization;

namespace Telerik.CommonInstaller.DataModels.Detection
{
    /// <summary>
    /// Installed when the assembly with this full name is in the global assembly cache.
    /// </summary>
    public class GacDetectionInfo : DetectionInfoBase
    {
        [XmlAttribute]
        public string AssemblyFullName { get; set; }
    }
}
