using System.Xml.Serialization;

namespace Telerik.CommonInstaller.DataModels.Installation
{
    /// <summary>
    /// An installer input read from the catalogue's InputFields list; its element name picks the
    /// concrete type, and installers refer to it by Id.
    /// </summary>
    public abstract class InputFieldInfo
    {
        [XmlAttribute]
        public string Id { get; set; }
    }
}
