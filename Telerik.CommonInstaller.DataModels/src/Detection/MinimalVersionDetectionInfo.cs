using System;
using System.Xml.Serialization;

namespace Telerik.CommonInstaller.DataModels.Detection
{
    /// <summary>
    /// Installed when a product with this upgrade code is installed at MinimalVersion or later.
    /// </summary>
    public class MinimalVersionDetectionInfo : DetectionInfoBase
    {
        [XmlAttribute]
        public Guid UpgradeCode { get; set; }

        [XmlAttribute("MinimalVersion")]
        public string MinimalVersionString { get; set; }

        /// <summary>
        /// Parsed on every read; a missing or malformed attribute throws here.
        /// </summary>
        [XmlIgnore]
        public Version MinimalVersion
        {
            get { return new Version(this.MinimalVersionString); }
        }
    }
}
