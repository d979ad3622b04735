namespace Telerik.CommonInstaller.Installation.Msi
{
    /// <summary>
    /// Used to describe a repair operation for installation.
    /// </summary>
    public class MsiRepairInstallationInfo : MsiInstallationInfo
    {
        private const string ReinstallArgumentsString = "REINSTALL=ALL REINSTALLMODE=ecmus";

        /// <summary>
        /// Initializes a new instance of the <see cref="MsiRepairInstallationInfo" /> class.
        /// </summary>
        /// <param name="filePath">The file path of the MSI to be installed.</param>
        public MsiRepairInstallationInfo(string filePath) : 
            this(filePath, string.Empty)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MsiRepairInstallationInfo" /> class.
        /// </summary>
        /// <param name="filePath">The file path of the MSI to be installed.</param>
        /// <param name="arguments">The arguments to use for the operation.</param>
        public MsiRepairInstallationInfo(string filePath, string arguments) : 
            base(filePath)
        {
            // The one-argument base constructor is used, so the caller's arguments are appended
            // once, after the reinstall properties. REINSTALL=ALL applies the reinstall to every
            // installed feature.
            this.AppendArgument(ReinstallArgumentsString);

            this.AppendArgument(arguments);
        }
    }
}
