namespace Telerik.CommonInstaller.Installation.Helpers
{
    /// <summary>
    /// Represents the result from a MSI operation.
    /// </summary>
    public class MsiOperationResult
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MsiOperationResult"/> class.
        /// </summary>
        /// <param name="resultType">The result of the operation.</param>
        public MsiOperationResult(MsiOperationResultType resultType) 
            : this(resultType, string.Empty)
        {          
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MsiOperationResult"/> class.
        /// </summary>
        /// <param name="resultType">The result of the operation.</param>
        /// <param name="operationLogPath">The path to the temporary log file containing the log for this operation.</param>
        public MsiOperationResult(MsiOperationResultType resultType, string operationLogPath)
        {
            // The log path is returned for every outcome, including Canceled and FatalError, and
            // is string.Empty when logging was off.
            this.ResultType = resultType;
            this.OperationLogPath = operationLogPath;
        }

        /// <summary>
        /// Gets the type of the result.
        /// </summary>
        public MsiOperationResultType ResultType
        { 
            // MsiOperator sets Success, Canceled or FatalError.
            get; 
            private set;
        }

        /// <summary>
        /// Gets the path to the temporary log file containing the log for this operation.
        /// </summary>
        public string OperationLogPath 
        {
            get;
            private set;
        }
    }
}
