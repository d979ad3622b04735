namespace Telerik.CommonInstaller.Installation.Msi
{
    /// <summary>
    /// Abstract type that is base for all types that contain information for MSI operations
    /// (e.g. Installation, Uninstallation).
    /// </summary>
    public abstract class MsiOperationInfo
    {
        private const string ArgumtentsDelimiter = " ";

        /// <summary>
        /// Arguments starts as string.Empty, never null, so AppendArgument can build on it; logging
        /// is on by default.
        /// </summary>
        public MsiOperationInfo()
        {
            this.Arguments = string.Empty;
            this.LoggingEnabled = true;
        }
        
        /// <summary>
        /// Gets the arguments that will be used for the operation.
        /// </summary>
        public string Arguments
        {
            get; 
            protected set;
        }
        
        /// <summary>
        /// Gets or sets a value indicating whether a temporary log file should be created.
        /// By default it is turned on (True).
        /// </summary>
        /// <remarks>
        /// This setting can be changed multiple times before starting an operation but changing
        /// it will not have any effect afterwards.
        /// </remarks>
        public bool LoggingEnabled 
        { 
            get; 
            set; 
        }

        /// <summary>
        /// Append an argument string to current set of arguments. Appropriate delimiters are automatically inserted
        /// and validation for empty arguments is also made.
        /// </summary>
        /// <param name="argument">The argument to be added.</param>
        protected void AppendArgument(string argument)
        {
            // Null or empty input is ignored, so optional caller arguments can be passed straight
            // through.
            if (string.IsNullOrEmpty(argument))
            {
                return;
            }

            // The first argument gets no leading space; later ones are joined with one space, e.g.
            // "A=1" then "B=2" gives "A=1 B=2". Duplicate names are not checked.
            if (string.IsNullOrEmpty(this.Arguments))
            {
                this.Arguments = argument;
                return;
            }

            this.Arguments = this.Arguments + ArgumtentsDelimiter + argument;
        }
    }
}
