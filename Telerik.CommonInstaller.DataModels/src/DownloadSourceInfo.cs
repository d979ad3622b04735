using System.Xml.Serialization;

namespace Telerik.CommonInstaller.DataModels
{
    /// <summary>
    /// An installer file to download under TargetFileName; Kind says where from.
    /// </summary>
    public class DownloadSourceInfo : SourceInfoBase
    {
        [XmlAttribute]
        public string TargetFileName { get; set; }

        [XmlElement("Uri", typeof(UriDownloadSourceKind))]
        public DownloadSourceKind Kind { get; set; }
    }

    /// <summary>
    /// Where a download comes from: a plain URI or the vendor website.
    /// </summary>
    public abstract class DownloadSourceKind
    {
    }
}
