/*
 * Describes an executable installer read from XML. It adds command-line arguments, a Windows
 * Installer flag and log file paths to the shared installer data. DetectionRef is serialized, but
 * the detection object it names is not. DetectionInfo returns null until SetDetectionInfo supplies
 * it.
 */
using Telerik.CommonInstaller.DataModels.Interfaces;
using Telerik.CommonInstaller.DataModels.Detection;
using System.Xml.Serialization;

namespace Telerik.CommonInstaller.DataModels
{
    public class ExeInstallerInfo : InstallerInfo, IExeInstallerInfo
    {
        private DetectionInfoBase detectionInfo;

        public DetectionRef DetectionRef
        {
            get;
            set;
        }

        public string CommandLineArguments
        {
            get;
            set;
        }

        public bool IsWindowsInstallerBased
        {
            get;
            set;
        }

        /// <summary>
        /// Serialized as a LogFileLocations element holding one Path element per entry.
        /// </summary>
        [XmlArrayItem("Path")]
        [XmlArray("LogFileLocations")]
        public string[] LogFileLocations
        {
            get;
            set;
        }

        [XmlIgnore]
        public override DetectionInfoBase DetectionInfo
        {
            get
            {
                return this.detectionInfo;
            }
        }

        /// <summary>
        /// Overwrites any earlier value, and passing null clears it.
        /// </summary>
        public void SetDetectionInfo(DetectionInfoBase detectionInfo)
        {
            this.detectionInfo = detectionInfo;
        }
    }
}
