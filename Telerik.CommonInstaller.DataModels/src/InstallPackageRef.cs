/*
 * Carries only the Id attribute that names an install package.
 */
using System.Xml.Serialization;

namespace Telerik.CommonInstaller.DataModels
{
    public class InstallPackageRef
    {
        [XmlAttribute]
        public string Id
        {
            get;
            set;
        }
    }
}
