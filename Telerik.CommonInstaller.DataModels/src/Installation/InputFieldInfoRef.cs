using System.Xml.Serialization;

namespace Telerik.CommonInstaller.DataModels.Installation
{
    /// <summary>
    /// XML reference to an input field by its Id.
    /// </summary>
    public class InputFieldInfoRef
    {
        [XmlAttribute]
        public string Id { get; set; }
    }
}
