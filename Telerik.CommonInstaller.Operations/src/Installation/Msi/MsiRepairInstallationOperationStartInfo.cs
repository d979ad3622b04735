/*
 * Describes an MSI repair, built from a file path and arguments or from a prepared
 * MsiRepairInstallationInfo, plus a dialog handler. It runs through the same
 * MsiInstallationOperation as installs, because the base class creates that operation from
 * InstallationInfo. Equality uses the file path and arguments only.
 */
using Telerik.CommonInstaller.Installation.DialogHandler;
using Telerik.CommonInstaller.Installation.Msi;
using Telerik.CommonInstaller.Operations.Helpers;

namespace Telerik.CommonInstaller.Operations.Installation.Msi
{
    public class MsiRepairInstallationOperationStartInfo : MsiInstallationOperationStartInfoBase
    {
        private readonly DialogHandlerBase dialogHandler;
        private readonly MsiRepairInstallationInfo installationInfo;

        public MsiRepairInstallationOperationStartInfo(string title, MsiRepairInstallationInfo msiRepairInstallationInfo, DialogHandlerBase dialogHandler)
            : base(title)
        {
            this.installationInfo = msiRepairInstallationInfo;
            this.dialogHandler = dialogHandler;
        }

        /// <summary>
        /// Wraps the delegate in a new DialogHandler and builds the repair info from the path and
        /// arguments.
        /// </summary>
        public MsiRepairInstallationOperationStartInfo(string title, string filePath, string arguments, HandleInstallerDialogDelegate dialogHandler)
            : this(title, new MsiRepairInstallationInfo(filePath, arguments), new DialogHandler(dialogHandler))
        {
        }

        /// <summary>
        /// Reuses the source's repair info and handler and copies Tag, which the other constructors
        /// leave unset.
        /// </summary>
        public MsiRepairInstallationOperationStartInfo(MsiRepairInstallationOperationStartInfo startInfo)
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
            var startInfo = obj as MsiRepairInstallationOperationStartInfo;
            if (startInfo == null)
            {
                return false;
            }

            // Only objects of this repair type or a subclass can match. An install start info with
            // the same path and arguments is not equal to it.
            return (startInfo.installationInfo.FilePath == installationInfo.FilePath) && (startInfo.InstallationInfo.Arguments == InstallationInfo.Arguments);
        }

        protected override int GenerateHashCode()
        {
            // XOR of the path and argument hashes, matching the fields that EqualTo compares.
            return installationInfo.FilePath.GetHashCode() ^ InstallationInfo.Arguments.GetHashCode();
        }
    }
}
