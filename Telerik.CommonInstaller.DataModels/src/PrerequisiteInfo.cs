/*
 * A prerequisite that can be serialized to XML. It names its installer and condition by id,
 * through the Installer and PrerequisiteCondition attributes. The matching package and detection
 * objects sit in non-serialized properties that stay null until assigned.
 */
using Telerik.CommonInstaller.DataModels.Interfaces;
using Telerik.CommonInstaller.DataModels.Detection;
using System.Xml.Serialization;

namespace Telerik.CommonInstaller.DataModels
{
    public class PrerequisiteInfo : IPrerequisiteInfo
    {   
        public PrerequisiteInfo()
        {
            // Set before XmlSerializer fills the attributes, so an element with no Critical
            // attribute stays critical.
            Critical = true;
        }

		[XmlAttribute]
		public string Id
		{
			get;
			set;
		}

		[XmlAttribute]
		public bool Critical
		{
			get;
			set;
		}

        [XmlAttribute("Installer")]
        public string InstallerId
        {
            get;
            set;
        }

        [XmlAttribute("PrerequisiteCondition")]
        public string PrerequisiteConditionId
        {
            get;
            set;
        }

        [XmlIgnore]
        public IInstallPackage InstallPackage
        {
            get;
            set;
        }

        [XmlIgnore]
        public DetectionInfoBase PrerequisiteCondition
        {
            get;
            set;
        }
    }
}
