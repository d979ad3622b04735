/*
 * Shared base for installer descriptions read from XML. The serialized members hold references by
 * id: the RequiredCondition and BlockingCondition elements, Prerequisites/Package,
 * InputFields/InputField and AdditionalSoftware/Id. Matching XmlIgnore members hold the objects
 * those ids stand for, and they stay null until assigned. TimeEstimate is also kept out of the
 * XML. Each subclass decides how the installer itself is detected through the abstract
 * DetectionInfo.
 */
using Telerik.CommonInstaller.DataModels.Interfaces;
using Telerik.CommonInstaller.DataModels.Detection;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Telerik.CommonInstaller.DataModels
{
    public abstract class InstallerInfo : IInstallerInfo
	{
		[XmlAttribute]
		public string Id
		{
			get;
			set;
		}

		[XmlAttribute]
		public string Name
		{
            get;
            set;
        }

        [XmlAttribute]
        public string ShortName
        {
            get;
            set;
        }

        [XmlAttribute]
        public bool Hidden
        {
            get;
            set;
        }

        [XmlAttribute]
        public double RequiredSpaceEstimate
        {
            get;
            set;
        }

        /// <summary>
        /// Not read from XML, so it stays null until set. The interface lets any holder of it
        /// assign a value.
        /// </summary>
        [XmlIgnore]
        public InstallerTimeEstimate TimeEstimate
        {
            get;
            set;
        }

        /// <summary>
        /// Written as the RequiredCondition element; the detection object it refers to lives in the
        /// non-serialized RequiredCondition property.
        /// </summary>
        [XmlElement("RequiredCondition")]
        public DetectionRef RequiredConditionRef
        {
            get;
            set;
        }

        [XmlElement("BlockingCondition")]
        public DetectionRef BlockingConditionRef
        {
            get;
            set;
        }

        /// <summary>
        /// Each entry is a Package element. The list has no initializer, so it is null unless the
        /// XML or a caller sets it.
        /// </summary>
        [XmlArrayItem("Package")]
        [XmlArray("Prerequisites")]
        public List<PrerequisiteRef> PrerequisiteRefs
        {
            get;
            set;
        }

        [XmlIgnore]
        public DetectionInfoBase BlockingCondition
        {
            get;
            set;
        }

        [XmlIgnore]
        public DetectionInfoBase RequiredCondition
        {
            get;
            set;
        }

        /// <summary>
        /// XmlSerializer cannot handle interface-typed members such as this, so the XmlIgnore is
        /// required. It is null until assigned.
        /// </summary>
        [XmlIgnore]
        public IList<IPrerequisiteInfo> Prerequisites
        {
            get;
            set;
        }

        [XmlIgnore]
        public IList<Installation.InputFieldInfo> InputFields
        {
            get;
            set;
        }

        [XmlArrayItem("InputField")]
        [XmlArray("InputFields")]
        public List<Installation.InputFieldInfoRef> InputFieldInfoRefs
        {
            get;
            set;
        }

        [XmlIgnore]
        public IList<IAdditionalSoftwareInfo> AdditionalSoftwareInfos
        {
            get;
            set;
        }

        /// <summary>
        /// Each additional-software id is written as an Id element inside AdditionalSoftware.
        /// </summary>
        [XmlArrayItem("Id")]
        [XmlArray("AdditionalSoftware")]
        public List<AdditionalSoftwareRef> AdditionalSoftwareRefs
        {
            get;
            set;
        }

        /// <summary>
        /// Post-install steps serialize directly as StartProcess elements, with no separate
        /// reference by id.
        /// </summary>
        [XmlArrayItem("StartProcess")]
        [XmlArray("PostInstallActions")]
        public List<PostInstallerActions.StartProcessActionInfo> PostInstallActions
        {
            get;
            set;
        }

        /// <summary>
        /// Abstract and getter-only, so XmlSerializer skips it and each subclass decides how its
        /// detection is obtained.
        /// </summary>
        public abstract DetectionInfoBase DetectionInfo
        {
            get;
        }
    }
}
