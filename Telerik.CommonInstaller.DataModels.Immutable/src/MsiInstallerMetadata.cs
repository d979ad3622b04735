/*
 * Describes one MSI entry as XML, with scalar settings read from attributes of an Msi root element
 * and references read from child elements or wrapped lists. The static Deserialize method turns an
 * XML string into an instance through XmlSerializer, with DTDs prohibited.
 */
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Telerik.CommonInstaller.DataModels.Immutable
{
    /// <summary>
    /// Represent the data encapsulated by Msi entries
    /// </summary>
    [XmlRoot("Msi")]
    public class MsiInstallerMetadata
    {
        public MsiInstallerMetadata()
        {
            // XmlSerializer runs this constructor before reading attributes, so a missing
            // HasRepair attribute leaves it true.
            this.HasRepair = true;
        }

        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public bool SupportsParallelMajorVersions { get; set; }

        /// <summary>
        /// A value that is not a valid GUID makes deserialization throw.
        /// </summary>
        [XmlAttribute]
        public System.Guid ProductCode { get; set; }

        [XmlAttribute]
        public System.Guid UpgradeCode { get; set; }

        [XmlAttribute]
        public string VersionString { get; set; }

        [XmlAttribute]
        public long RequiredSpaceEstimate { get; set; }

        [XmlAttribute]
        public string TimeEstimateId { get; set; }

        [XmlAttribute]
        public bool HasRepair { get; set; }

        [XmlElement]
        public string RequiredConditionRef { get; set; }

        [XmlElement]
        public string BlockingConditionRef { get; set; }

        /// <summary>
        /// For example, &lt;Prerequisites&gt;&lt;Id&gt;a&lt;/Id&gt;&lt;/Prerequisites&gt; yields a
        /// one-element array, and a missing wrapper leaves the property null.
        /// </summary>
        [XmlArray("Prerequisites")]
        [XmlArrayItem("Id")]
        public string[] PrerequisiteRefs { get; set; }

        [XmlArray("InputFields")]
        [XmlArrayItem("Id")]
        public string[] InputFieldInfoRefs { get; set; }

        [XmlArray("AdditionalSoftware")]
        [XmlArrayItem("Id")]
        public string[] AdditionalSoftwareInfoRefs { get; set; }

        [XmlArray("RelatedInstallersUpgradeCodes")]
        [XmlArrayItem("UpgradeCode")]
        public System.Guid[] RelatedInstallersUpgradeCodes { get; set; }

        /// <summary>
        /// Gets or sets the command line switches to pass to the MSI installer.
        /// </summary>
        [XmlElement]
        public string AdditionalParameters { get; set; }

        public static MsiInstallerMetadata Deserialize(string metadataString)
        {
            XmlSerializer ser = new XmlSerializer(typeof(MsiInstallerMetadata));
            // A document containing a DOCTYPE throws, and the null resolver keeps external
            // resources from being loaded.
            XmlReaderSettings settings = new XmlReaderSettings
            {
                DtdProcessing = DtdProcessing.Prohibit,
                XmlResolver = null
            };
            using (StringReader reader = new StringReader(metadataString))
            using (XmlReader xmlReader = XmlReader.Create(reader, settings))
            {
                // Throws InvalidOperationException if the root element is not Msi or the XML is
                // malformed.
                return (MsiInstallerMetadata)ser.Deserialize(xmlReader);
            }
        }
    }
}
