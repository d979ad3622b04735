/*
 * A download source given by a single Uri attribute that holds the address as plain text.
 */
using System.Xml.Serialization;

namespace Telerik.CommonInstaller.DataModels
{
    public class UriDownloadSourceKind : DownloadSourceKind
    {
        [XmlAttribute]
        public string Uri
        {
            get;
            set;
        }
    }
}
