/*
 * Common base for the MSI install, repair and uninstall start infos. Subclasses supply the dialog
 * handler and MsiOperationInfo, and this class creates an MsiInstallationOperation for any of
 * them.
 */
using Telerik.CommonInstaller.Installation.DialogHandler;
using Telerik.CommonInstaller.Installation.Msi;
using Telerik.OperationFramework;
using Telerik.OperationFramework.Operation;

namespace Telerik.CommonInstaller.Operations.Installation.Msi
{
    public abstract class MsiInstallationOperationStartInfoBase : OperationStartInfoBase
    {
        public MsiInstallationOperationStartInfoBase(string title)
            : base(title)
        {
        }

        public abstract DialogHandlerBase DialogHandler { get; }

        public abstract MsiOperationInfo InstallationInfo { get; }

        protected override OperationBase CreateOperation()
        {
            return new MsiInstallationOperation(this);
        }
    }
}
