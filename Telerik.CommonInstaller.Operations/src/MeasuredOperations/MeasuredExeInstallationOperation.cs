/*
 * Executable install operation that calls a start callback before the base start and an end
 * callback after the base finish, so the installation can be timed.
 */
using System;
using Telerik.CommonInstaller.Operations.Installation.Exe;

namespace Telerik.CommonInstaller.Operations.MeasuredOperations
{
    internal class MeasuredExeInstallationOperation : ExeInstallationOperation
    {
        private readonly Action markStart;
        private readonly Action markEnd;

        public MeasuredExeInstallationOperation(MeasuredExeInstallationOperationStartInfo startInfo)
            : base(startInfo)
        {
            markStart = startInfo.MarkStart;
            markEnd = startInfo.MarkEnd;
        }

        protected override void OnStartWork()
        {
            // The base OnStartWork only launches the install on another thread, so markStart runs
            // before the install begins.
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
