using System.Xml.Serialization;

namespace Telerik.CommonInstaller.DataModels.Installation.Features
{
    /// <summary>
    /// An input field that lets the user choose the installer's features.
    /// </summary>
    public class FeatureSetFieldInfo : InputFieldInfo
    {
        [XmlElement("FeatureSet")]
        public FeatureSetInfo FeatureSetInfo { get; set; }
    }
}
