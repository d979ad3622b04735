/*
 * Pairs an installer description with the source it comes from, both fixed at construction, as an
 * IInstallPackage. It has no parameterless constructor, so XmlSerializer cannot create it.
 */
using Telerik.CommonInstaller.DataModels.Interfaces;

namespace Telerik.CommonInstaller.DataModels
{
    public class BasicInstallPackage : IInstallPackage
    {
        /// <summary>
        /// Stores both arguments without checking them, so null is kept as given; the private
        /// setters keep them fixed afterwards.
        /// </summary>
        public BasicInstallPackage(IInstallerInfo installer, SourceInfoBase downloadInfo)
        {
            Installer = installer;
            SourceInfo = downloadInfo;
        }

        public IInstallerInfo Installer
        {
            get;
            private set;
        }

        public SourceInfoBase SourceInfo
        {
            get;
            private set;
        }
    }
}
