using System.Diagnostics;
using System.Xml.Serialization;

namespace Telerik.CommonInstaller.DataModels.PostInstallerActions
{
    /// <summary>
    /// Starts ProcessFileName from Directory under the install folder once the installer is done,
    /// with the arguments of the post-install input field named by InputFieldId.
    /// </summary>
    public class StartProcessActionInfo
    {
        [XmlAttribute]
        public string Title { get; set; }

        [XmlAttribute]
        public string InputFieldId { get; set; }

        [XmlAttribute]
        public string Directory { get; set; }

        [XmlAttribute]
        public string ProcessFileName { get; set; }

        [XmlAttribute]
        public bool CreateNoWindow { get; set; }

        [XmlAttribute]
        public bool UseShellExecute { get; set; }

        [XmlAttribute]
        public ProcessWindowStyle ProcessWindowStyle { get; set; }
    }
}
