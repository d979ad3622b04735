using System;
using System.Xml.Serialization;

namespace Telerik.CommonInstaller.DataModels.Detection
{
    /// <summary>
    /// Installed when the operating system meets every condition that is set; an absent element
    /// leaves its condition null, and a null condition is not checked.
    /// </summary>
    public class OSVersionDetectionInfo : DetectionInfoBase
    {
        [XmlElement("MinimumVersion")]
        public string MinimumVersionString { get; set; }

        [XmlElement("MaximumVersion")]
        public string MaximumVersionString { get; set; }

        public int? MinimumSP { get; set; }

        public bool? WorkStation { get; set; }

        public bool? Is64Bit { get; set; }

        [XmlIgnore]
        public Version MinimumVersion
        {
            get { return string.IsNullOrEmpty(this.MinimumVersionString) ? null : new Version(this.MinimumVersionString); }
        }

        [XmlIgnore]
        public Version MaximumVersion
        {
            get { return string.IsNullOrEmpty(this.MaximumVersionString) ? null : new Version(this.MaximumVersionString); }
        }
    }
}
