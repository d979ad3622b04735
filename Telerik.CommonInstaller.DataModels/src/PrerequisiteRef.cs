/*
 * Holds only an Id attribute; InstallerInfo's Prerequisites list is made of these.
 */
using System.Xml.Serialization;

namespace Telerik.CommonInstaller.DataModels
{
    public class PrerequisiteRef
    {
        [XmlAttribute("Id")]
        public string Id
        {
            get;
            set;
        }
    }
}
