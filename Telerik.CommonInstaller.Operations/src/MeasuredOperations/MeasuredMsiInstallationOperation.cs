/*
 * MSI operation that wraps the base start and finish with timing callbacks. It accepts any MSI
 * start info, whether install, repair or uninstall.
 */
using System;
using Telerik.CommonInstaller.Operations.Installation.Msi;

namespace Telerik.CommonInstaller.Operations.MeasuredOperations
{
    internal class MeasuredMsiInstallationOperation : MsiInstallationOperation
    {
        private readonly Action markStart;
        private readonly Action markEnd;

        public MeasuredMsiInstallationOperation(MsiInstallationOperationStartInfoBase startInfo, Action markStart, Action markEnd)
            : base(startInfo)
        {
            this.markStart = markStart;
            this.markEnd = markEnd;
        }

        protected override void OnStartWork()
        {
            // markStart runs first. The base OnStartWork returns as soon as the background work is
            // launched.
            markStart();
            base.OnStartWork();
        }

        protected override void OnFinishWork()
        {
            base.OnFinishWork();
            markEnd();
        }
    }
}
