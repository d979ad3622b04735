/*
 * Copies an existing executable start info and adds start and end callbacks. CreateOperation
 * returns the measured operation. Equality is inherited, so it matches an unmeasured start info
 * with the same path and arguments.
 */
using System;
using Telerik.CommonInstaller.Operations.Installation.Exe;
using Telerik.OperationFramework.Operation;

namespace Telerik.CommonInstaller.Operations.MeasuredOperations
{
    public class MeasuredExeInstallationOperationStartInfo : ExeInstallationOperationStartInfo
    {
        public MeasuredExeInstallationOperationStartInfo(ExeInstallationOperationStartInfo startInfo, Action markStart, Action markEnd)
            : base(startInfo)
        {
            this.MarkStart = markStart;
            this.MarkEnd = markEnd;
        }

        public Action MarkStart { get; private set; }

        public Action MarkEnd { get; private set; }

        protected override OperationBase CreateOperation()
        {
            return new MeasuredExeInstallationOperation(this);
        }
    }
}
