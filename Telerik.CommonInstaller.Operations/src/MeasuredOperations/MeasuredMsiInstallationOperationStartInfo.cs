/*
 * Copies an MSI install start info (including Tag) and adds timing callbacks, so CreateOperation
 * builds a measured MSI operation. Equality is still inherited and based on file path and
 * arguments.
 */
using System;
using Telerik.CommonInstaller.Operations.Installation.Msi;
using Telerik.OperationFramework.Operation;

namespace Telerik.CommonInstaller.Operations.MeasuredOperations
{
    public class MeasuredMsiInstallationOperationStartInfo : MsiInstallationOperationStartInfo
    {
        public MeasuredMsiInstallationOperationStartInfo(MsiInstallationOperationStartInfo startInfo, Action markStart, Action markEnd)
            : base(startInfo)
        {
            this.MarkStart = markStart;
            this.MarkEnd = markEnd;
        }

        /// <summary>
        /// Takes both callbacks from the measurement object's MarkStart and MarkEnd members at
        /// construction time.
        /// </summary>
        public MeasuredMsiInstallationOperationStartInfo(MsiInstallationOperationStartInfo startInfo, IOperationMeasurement measurement)
            : this(startInfo, measurement.MarkStart, measurement.MarkEnd)
        {
        }

        public Action MarkStart { get; private set; }

        public Action MarkEnd { get; private set; }

        protected override OperationBase CreateOperation()
        {
            return new MeasuredMsiInstallationOperation(this, MarkStart, MarkEnd);
        }
    }
}
