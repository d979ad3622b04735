using System.Xml.Serialization;

namespace Telerik.CommonInstaller.DataModels
{
    /// <summary>
    /// A named set of prerequisite ids; an installer that lists the group's Id gets all of them.
    /// </summary>
    public class PrerequisiteGroupInfo
    {
        [XmlAttribute]
        public string Id { get; set; }

        [XmlElement("Prerequisite")]
        public string[] Prerequisites { get; set; }
    }
}
