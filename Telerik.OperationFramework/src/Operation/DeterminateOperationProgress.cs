/*
 * Adds a whole-number completion percentage to a progress message and rejects values outside 0–100
 * at construction, so 0 and 100 are accepted while -1 or 101 throw ArgumentOutOfRangeException.
 */
using System;

namespace Telerik.OperationFramework.Operation
{
    /// <summary>
    /// Encapsulates progress in percents in addition to textual message.
    /// </summary>
    public class DeterminateOperationProgress : OperationProgress
    {
        public DeterminateOperationProgress(string progressMessage, int progressPercentage) : base(progressMessage)
        {
            if (progressPercentage < 0 || progressPercentage > 100)
            {
                throw new ArgumentOutOfRangeException("progressPercentage", progressPercentage, "progressPercentage must be between 0 and 100");
            }

            this.ProgressPercentage = progressPercentage;
        }

        public int ProgressPercentage { get; private set; }
    }
}
