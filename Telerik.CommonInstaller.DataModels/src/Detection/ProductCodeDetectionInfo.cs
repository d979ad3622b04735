using System;
using System.Xml.Serialization;

namespace Telerik.CommonInstaller.DataModels.Detection
{
    /// <summary>
    /// Installed when the Windows Installer product with this code is installed.
    /// </summary>
    public class ProductCodeDetectionInfo : DetectionInfoBase
    {
        [XmlAttribute]
        public Guid ProductCode { get; set; }
    }
}
