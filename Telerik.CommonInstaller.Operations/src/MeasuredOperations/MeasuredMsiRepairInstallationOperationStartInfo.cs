/*
 * Copies an MSI repair start info (including Tag) and adds timing callbacks. It reuses
 * MeasuredMsiInstallationOperation, which accepts any MSI start info, so the repair runs through
 * the same operation class.
 */
using System;
using Telerik.CommonInstaller.Operations.Installation.Msi;
using Telerik.OperationFramework.Operation;

namespace Telerik.CommonInstaller.Operations.MeasuredOperations
{
    public class MeasuredMsiRepairInstallationOperationStartInfo : MsiRepairInstallationOperationStartInfo
    {
        public MeasuredMsiRepairInstallationOperationStartInfo(MsiRepairInstallationOperationStartInfo startInfo, Action markStart, Action markEnd)
            : base(startInfo)
        {
            this.MarkStart = markStart;
            this.MarkEnd = markEnd;
        }

        /// <summary>
        /// Binds the measurement's MarkStart and MarkEnd as the callbacks when this object is
        /// created.
        /// </summary>
        public MeasuredMsiRepairInstallationOperationStartInfo(MsiRepairInstallationOperationStartInfo startInfo, IOperationMeasurement measurement)
            : this(startInfo, measurement.MarkStart, measurement.MarkEnd)
        {
        }

        public Action MarkStart { get; private set; }

        public Action MarkEnd { get; private set; }

        protected override OperationBase CreateOperation()
        {
            // The repair info travels through this start info's InstallationInfo, so the shared
            // operation runs a repair rather than an install.
            return new MeasuredMsiInstallationOperation(this, MarkStart, MarkEnd);
        }
    }
}
