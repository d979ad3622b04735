using System.Xml.Serialization;
using Telerik.CommonInstaller.DataModels.Detection;

namespace Telerik.CommonInstaller.DataModels.Installation.Features
{
    /// <summary>
    /// A feature shared by several products, such as demos or Visual Studio integration; its
    /// conditions are the defaults of every feature that names it.
    /// </summary>
    public class GlobalFeatureInfo
    {
        [XmlAttribute]
        public string Id { get; set; }

        [XmlAttribute]
        public string DisplayName { get; set; }

        [XmlAttribute]
        public string AggregatedDisplayName { get; set; }

        [XmlAttribute]
        public int Order { get; set; }

        [XmlElement("RequiredCondition")]
        public DetectionRef RequiredConditionRef { get; set; }

        [XmlElement("PreselectCondition")]
        public DetectionRef PreselectConditionRef { get; set; }

        [XmlAttribute("ShouldPreselect")]
        public string ShouldPreselectString { get; set; }
    }
}
