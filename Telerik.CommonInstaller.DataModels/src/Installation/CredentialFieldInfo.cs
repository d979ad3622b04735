using System.Xml.Serialization;

namespace Telerik.CommonInstaller.DataModels.Installation
{
    /// <summary>
    /// Names the installer properties that receive the signed-in user's name and hashed key.
    /// </summary>
    public class CredentialFieldInfo : InputFieldInfo
    {
        [XmlAttribute]
        public string UsernameProperty { get; set; }

        [XmlAttribute]
        public string CredentialProperty { get; set; }
    }
}
