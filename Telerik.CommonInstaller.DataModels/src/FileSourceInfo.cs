using System.Xml.Serialization;

namespace Telerik.CommonInstaller.DataModels
{
    /// <summary>
    /// An installer file that is already on this machine.
    /// </summary>
    public class FileSourceInfo : SourceInfoBase
    {
        [XmlAttribute]
        public string FilePath { get; set; }
    }
}
