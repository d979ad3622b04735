using System.Xml.Serialization;

namespace Telerik.CommonInstaller.DataModels.Installation
{
    /// <summary>
    /// The install folder; TargetProperty names the installer property that receives it.
    /// </summary>
    public class InstallLocationFieldInfo : InputFieldInfo
    {
        [XmlAttribute]
        public string TargetProperty { get; set; }
    }
}
