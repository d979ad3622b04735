/*
 * Describes an MSI installation from a file path and arguments, or from a prepared
 * MsiInstallationInfo, together with a dialog handler. The base class turns it into an
 * MsiInstallationOperation. EqualTo and GenerateHashCode use only the file path and arguments, so
 * the title, handler and Tag do not affect equality.
 */
using Telerik.CommonInstaller.Installation.DialogHandler;
using Telerik.CommonInstaller.Installation.Msi;
using Telerik.CommonInstaller.Operations.Helpers;

namespace Telerik.CommonInstaller.Operations.Installation.Msi
{
    public class MsiInstallationOperationStartInfo : MsiInstallationOperationStartInfoBase
    {
        private readonly DialogHandlerBase dialogHandler;
        private readonly MsiInstallationInfo installationInfo;

        public MsiInstallationOperationStartInfo(string title, MsiInstallationInfo msiInstallationInfo, DialogHandlerBase dialogHandler)
            : base(title)
        {
            this.installationInfo = msiInstallationInfo;
            this.dialogHandler = dialogHandler;
        }

        /// <summary>
        /// Builds the installation info from the path and arguments and wraps the delegate in a new
        /// DialogHandler.
        /// </summary>
        public MsiInstallationOperationStartInfo(string title, string filePath, string arguments, HandleInstallerDialogDelegate handler)
            : this(title, new MsiInstallationInfo(filePath, arguments), new DialogHandler(handler))
        {
        }

        /// <summary>
        /// Reuses the source's installation info and dialog handler and also carries over Tag. The
        /// main constructor does not set Tag.
        /// </summary>
        public MsiInstallationOperationStartInfo(MsiInstallationOperationStartInfo startInfo)
            : this(startInfo.OperationTitle, startInfo.installationInfo, startInfo.dialogHandler)
        {
            this.Tag = startInfo.Tag;
        }

        public override DialogHandlerBase DialogHandler
        {
            get { return dialogHandler; }
        }

        public override MsiOperationInfo InstallationInfo
        {
            get { return installationInfo; }
        }

        protected override bool EqualTo(object obj)
        {
            var startInfo = obj as MsiInstallationOperationStartInfo;
            if (startInfo == null)
            {
                return false;
            }

            // The other object must be this type or a subclass such as the measured variant. Only
            // file path and arguments are compared.
            return (startInfo.installationInfo.FilePath == installationInfo.FilePath) && (startInfo.InstallationInfo.Arguments == InstallationInfo.Arguments);
        }

        protected override int GenerateHashCode()
        {
            // Combines the same two fields that EqualTo compares, so equal start infos get equal
            // hash codes.
            return installationInfo.FilePath.GetHashCode() ^ InstallationInfo.Arguments.GetHashCode();
        }
    }
}
