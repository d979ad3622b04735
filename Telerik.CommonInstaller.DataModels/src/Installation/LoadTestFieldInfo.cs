using System.Xml.Serialization;

namespace Telerik.CommonInstaller.DataModels.Installation
{
    /// <summary>
    /// Default database and agent settings for a load-testing product's input field.
    /// </summary>
    public class LoadTestFieldInfo : InputFieldInfo
    {
        [XmlAttribute]
        public string DatabaseName { get; set; }

        [XmlAttribute]
        public string AgentHost { get; set; }

        [XmlAttribute]
        public int AgentPort { get; set; }
    }

    /// <summary>
    /// Load configuration modes; the member name is what the installer receives.
    /// </summary>
    public enum LoadConfigMode
    {
        AgentOnly
    }
}
