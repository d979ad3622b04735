/*
 * Pairs an Id with an integer Estimate, both stored as attributes of one XML element.
 */
using System.Xml.Serialization;

namespace Telerik.CommonInstaller.DataModels
{
    public class FeatureTimeEstimate
    {
        [XmlAttribute]
        public string Id
        {
            get;
            set;
        }

        [XmlAttribute]
        public int Estimate
        {
            get;
            set;
        }
    }
}
