using System.Collections.Generic;
using System.Xml.Serialization;

namespace Telerik.CommonInstaller.DataModels.Installation.Features
{
    /// <summary>
    /// The top-level features of a feature set, each a Feature element.
    /// </summary>
    public class FeatureSetInfo
    {
        [XmlElement("Feature")]
        public List<FeatureInfo> FeatureInfos { get; set; }
    }
}
