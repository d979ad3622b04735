/*
 * Concrete additional software whose Selected, Package and Condition overrides are plain
 * auto-properties with no extra logic.
 */
using Telerik.CommonInstaller.DataModels.Detection;
using System.Xml.Serialization;

namespace Telerik.CommonInstaller.DataModels
{
    public class SqlServerAdditionalSoftware : AdditionalSoftware
    {
        public override bool Selected
        {
            get;
            set;
        }

        public override InstallPackage Package
        {
            get;
            set;
        }

        public override DetectionInfoBase Condition
        {
            get;
            set;
        }
    }
}
