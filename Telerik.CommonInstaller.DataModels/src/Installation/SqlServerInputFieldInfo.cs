using System.Xml.Serialization;

namespace Telerik.CommonInstaller.DataModels.Installation
{
    /// <summary>
    /// A SQL Server connection input; the properties name the installer properties that receive
    /// the server and, with SQL Server authentication, the login and password.
    /// </summary>
    public class SqlServerInputFieldInfo : InputFieldInfo
    {
        [XmlAttribute]
        public string SqlInstanceProperty { get; set; }

        [XmlAttribute]
        public string SqlUsernameProperty { get; set; }

        [XmlAttribute]
        public string SqlPasswordProperty { get; set; }
    }
}
