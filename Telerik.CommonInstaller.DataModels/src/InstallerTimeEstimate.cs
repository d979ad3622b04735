using System.Xml.Serialization;

namespace Telerik.CommonInstaller.DataModels
{
    /// <summary>
    /// Time estimate of an installer, matched to it by Id.
    /// </summary>
    public class InstallerTimeEstimate
    {
        [XmlAttribute]
        public string Id { get; set; }
    }
}
