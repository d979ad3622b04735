namespace Telerik.CommonInstaller.Installation.Msi
{
    using Helpers;

    /// <summary>
    /// Used as a default description of an operation for installation.
    /// </summary>
    public class MsiInstallationInfo : MsiOperationInfo
    {
        private const string DisableFinishUrlArgumentString = "DISABLE_FINISH_URL=TRUE";
        private const string SuppressRebootArgumentString = "REBOOT=ReallySuppress";
        private const string ShowMessagesArgumentString = "SHOWMESSAGES=TRUE";

        /// <summary>
        /// Initializes a new instance of the <see cref="MsiInstallationInfo" /> class.
        /// </summary>
        /// <param name="filePath">The file path of the MSI to be installed.</param>
        public MsiInstallationInfo(string filePath) : 
            this(filePath, string.Empty)
        {
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="MsiInstallationInfo" /> class.
        /// </summary>
        /// <param name="filePath">The file path of the MSI to be installed.</param>
        /// <param name="arguments">The arguments to use for the operation.</param>
        public MsiInstallationInfo(string filePath, string arguments)
        {
            // Not checked here; MsiOperator checks that the file exists before installing.
            this.FilePath = filePath;
            
            // Fixed properties come first and caller arguments last, e.g. "X=1" gives
            // "DISABLE_FINISH_URL=TRUE REBOOT=ReallySuppress SHOWMESSAGES=TRUE X=1".
            this.AppendArgument(DisableFinishUrlArgumentString);
            // REBOOT=ReallySuppress is a standard Windows Installer property that keeps the
            // package from restarting the machine.
            this.AppendArgument(SuppressRebootArgumentString);
            this.AppendArgument(ShowMessagesArgumentString);

            this.AppendArgument(arguments);
        }

        /// <summary>
        /// Gets or sets the file path of the MSI to be installed.
        /// </summary>
        public string FilePath 
        { 
            get; 
            set; 
        }
    }
}
