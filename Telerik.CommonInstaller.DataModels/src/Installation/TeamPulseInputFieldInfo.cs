using System.Xml.Serialization;

namespace Telerik.CommonInstaller.DataModels.Installation
{
    /// <summary>
    /// Names the installer properties that receive a TeamPulse server's SQL and application
    /// account settings; an empty name leaves its value out.
    /// </summary>
    public class TeamPulseInputFieldInfo : InputFieldInfo
    {
        [XmlAttribute]
        public string SqlInstanceProperty { get; set; }

        [XmlAttribute]
        public string SqlUsernameProperty { get; set; }

        [XmlAttribute]
        public string SqlPasswordProperty { get; set; }

        [XmlAttribute]
        public string ApplicationAccountProperty { get; set; }

        [XmlAttribute]
        public string ApplicationAccountPasswordProperty { get; set; }
    }
}
