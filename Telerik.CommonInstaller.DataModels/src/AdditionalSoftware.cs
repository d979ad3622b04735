using System.Xml.Serialization;
using Telerik.CommonInstaller.DataModels.Detection;
using Telerik.CommonInstaller.DataModels.Interfaces;

namespace Telerik.CommonInstaller.DataModels
{
    /// <summary>
    /// Optional software offered with an installer. PackageId and ConditionId are resolved into
    /// Package and Condition by InstallerInfoRepository.Initialize.
    /// </summary>
    public abstract class AdditionalSoftware : IAdditionalSoftwareInfo
    {
        [XmlAttribute]
        public string Id { get; set; }

        [XmlAttribute]
        public string PackageId { get; set; }

        [XmlAttribute]
        public string ConditionId { get; set; }

        public abstract bool Selected { get; set; }

        public abstract InstallPackage Package { get; set; }

        public abstract DetectionInfoBase Condition { get; set; }
    }

    /// <summary>
    /// XML reference to additional software by its Id, given as the element's text.
    /// </summary>
    public class AdditionalSoftwareRef
    {
        [XmlText]
        public string Id { get; set; }
    }
}
