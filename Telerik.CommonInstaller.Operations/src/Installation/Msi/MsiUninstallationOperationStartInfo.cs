/*
 * Describes an MSI uninstall, identified by the product's GUID product code rather than by a file,
 * with arguments and a dialog-handling delegate. It always wraps the delegate in a new
 * DialogHandler. Equality and hashing use the product code and arguments.
 */
using System;
using Telerik.CommonInstaller.Installation.DialogHandler;
using Telerik.CommonInstaller.Installation.Msi;
using Telerik.CommonInstaller.Operations.Helpers;

namespace Telerik.CommonInstaller.Operations.Installation.Msi
{
    public class MsiUninstallationOperationStartInfo : MsiInstallationOperationStartInfoBase
    {
        private readonly DialogHandlerBase dialogHandler;
        private readonly MsiUninstallationInfo installationInfo;

        public MsiUninstallationOperationStartInfo(string title, Guid productCode, string arguments, HandleInstallerDialogDelegate handler)
            : base(title)
        {
            dialogHandler = new DialogHandler(handler);
            // There is no file path here. The product code is the only identity of what gets
            // removed.
            installationInfo = new MsiUninstallationInfo(productCode, arguments);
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
            var startInfo = obj as MsiUninstallationOperationStartInfo;
            if (startInfo == null)
            {
                return false;
            }

            // Two uninstalls are equal when they target the same product code with the same
            // arguments, regardless of title.
            return startInfo.installationInfo.ProductCode == installationInfo.ProductCode &&
                   startInfo.InstallationInfo.Arguments == InstallationInfo.Arguments;
        }

        protected override int GenerateHashCode()
        {
            return installationInfo.ProductCode.GetHashCode() ^ InstallationInfo.Arguments.GetHashCode();
        }
    }
}
