namespace Telerik.CommonInstaller.Installation.Exe
{
    /// <summary>
    /// Represents a result from the <see cref="ExeInstaller"/>.
    /// </summary>
    public class ExeInstallerResult
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ExeInstallerResult" /> class.
        /// </summary>
        /// <param name="type">The type of result of the installation.</param>
        /// <param name="exitCode">The exit code returned by the installation.</param>
        public ExeInstallerResult(ResultType type, int exitCode)
            : this(type, exitCode, string.Empty)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ExeInstallerResult" /> class.
        /// </summary>
        /// <param name="type">The type of result of the installation.</param>
        /// <param name="exitCode">The exit code returned by the installation.</param>
        /// <param name="operationLogPath">The path of the log file produced by the installation process.</param>
        public ExeInstallerResult(ResultType type, int exitCode, string operationLogPath)
        {
            // OperationLogPath is string.Empty, not null, when no merged log was produced.
            this.Type = type;
            this.ExitCode = exitCode;
            this.OperationLogPath = operationLogPath;
        }

        /// <summary>
        /// The result of the installation
        /// </summary>
        public enum ResultType
        {
            /// <summary>
            /// Installation was successful
            /// </summary>
            Success,

            /// <summary>
            /// Installation failed
            /// </summary>
            Failure,

            /// <summary>
            /// Successful installation that requires a system restart
            /// </summary>
            RestartRequired,
        }

        /// <summary>
        /// Gets exit code
        /// </summary>
        public int ExitCode
        {
            // The raw process exit code, kept for every result type: 0 for Success, 3010 for
            // RestartRequired, anything else for Failure.
            get;
            private set;
        }

        /// <summary>
        /// Gets type of result
        /// </summary>
        public ResultType Type 
        { 
            // Only exit codes 0 and 3010 give Success and RestartRequired; every other code maps
            // to Failure.
            get;
            private set; 
        }

        /// <summary>
        /// Gets path of the log file produced by the installation process.
        /// </summary>
        public string OperationLogPath
        {
            // Set only for Failure, and only when at least one listed log existed and the merge
            // succeeded.
            get; 
            private set;
        }
    }
}
