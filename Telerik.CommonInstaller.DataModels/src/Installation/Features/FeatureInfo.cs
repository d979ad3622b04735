using System.Collections.Generic;
using System.Xml.Serialization;
using Telerik.CommonInstaller.DataModels.Detection;

namespace Telerik.CommonInstaller.DataModels.Installation.Features
{
    /// <summary>
    /// One Windows Installer feature with its child features. The condition attributes hold
    /// detection ids, which InstallerInfoRepository.Initialize fills in from the feature's global
    /// feature when they are absent and then resolves.
    /// </summary>
    public class FeatureInfo
    {
        [XmlAttribute]
        public string Id { get; set; }

        [XmlAttribute]
        public string GlobalFeatureId { get; set; }

        [XmlAttribute]
        public bool IsOptional { get; set; }

        [XmlElement("Feature")]
        public List<FeatureInfo> FeatureInfos { get; set; }

        /// <summary>
        /// The selection rule element, if any; its name picks the rule.
        /// </summary>
        [XmlElement("ChildSelectedCondition", typeof(ChildSelectedFeatureConditionRef))]
        [XmlElement("ParentSelectedCondition", typeof(ParentSelectedFeatureConditionRef))]
        public object ConditionRef { get; set; }

        [XmlIgnore]
        public IFeatureConditionInfoRef Condition
        {
            get { return this.ConditionRef as IFeatureConditionInfoRef; }
        }

        [XmlAttribute("RequiredCondition")]
        public string RequiredConditionId { get; set; }

        [XmlAttribute("PreselectCondition")]
        public string PreselectConditionId { get; set; }

        [XmlAttribute("ShouldPreselect")]
        public string ShouldPreselectString { get; set; }

        [XmlIgnore]
        public DetectionInfoBase RequiredCondition { get; set; }

        [XmlIgnore]
        public DetectionInfoBase PreselectCondition { get; set; }

        /// <summary>
        /// Null when the attribute is absent; otherwise "true" or "false".
        /// </summary>
        [XmlIgnore]
        public bool? ShouldPreselect
        {
            get { return this.ShouldPreselectString == null ? (bool?)null : bool.Parse(this.ShouldPreselectString); }
        }
    }
}
