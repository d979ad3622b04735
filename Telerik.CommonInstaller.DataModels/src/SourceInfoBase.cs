using System.Xml.Serialization;

namespace Telerik.CommonInstaller.DataModels
{
    /// <summary>
    /// Where a package's installer file comes from, and how much space it takes.
    /// </summary>
    public abstract class SourceInfoBase
    {
        [XmlAttribute]
        public long RequiredSpaceInBytes { get; set; }
    }
}
