/*
 * Holds an install location string and renders it as a quoted property assignment argument, keyed
 * by the target property of the field info passed at construction.
 */
using Telerik.CommonInstaller.DataModels.Installation;

namespace Telerik.CommonInstaller.Application.DataModel.Fields
{
    public class InstallLocationField : Field, IInstallLocationField
    {
        private string installLocation;

        public InstallLocationField(InstallLocationFieldInfo fieldInfo) :
            base(fieldInfo)
        {
        }

        public string InstallLocation
        {
            get
            {
                return installLocation;
            }

            set
            {
                installLocation = value;
            }
        }

        public override string GetArguments()
        {
            InstallLocationFieldInfo fieldInfo = (InstallLocationFieldInfo)FieldInfo;

            // The quotes keep a path with spaces as one value, e.g. TargetProperty INSTALLDIR and
            // location C:\My App give INSTALLDIR="C:\My App"; a null location yields
            // INSTALLDIR="".
            return string.Format("{0}=\"{1}\"", fieldInfo.TargetProperty, InstallLocation);
        }
    }
}
