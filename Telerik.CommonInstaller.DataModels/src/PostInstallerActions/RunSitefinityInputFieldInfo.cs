using System.Xml.Serialization;
using Telerik.CommonInstaller.DataModels.Installation;

namespace Telerik.CommonInstaller.DataModels.PostInstallerActions
{
    /// <summary>
    /// Post-install input of the Sitefinity run action: the format string takes the user name as
    /// {0} and the hashed key as {1}.
    /// </summary>
    public class RunSitefinityInputFieldInfo : InputFieldInfo
    {
        [XmlAttribute]
        public string SitefinityParametersFormatString { get; set; }
    }
}
