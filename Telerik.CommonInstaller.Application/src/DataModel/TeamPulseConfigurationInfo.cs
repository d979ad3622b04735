namespace Telerik.CommonInstaller.Application.DataModel
{
    public class TeamPulseConfigurationInfo
    {
        public TeamPulseConfigurationInfo(string productVersion)
        {
            this.ProductVersion = productVersion;
            this.SqlConnectionInfo = new SqlServerConnectionInfo();
            this.WindowsAuthenticationDomain = string.Empty;
            this.WindowsAuthenticationLoginId = string.Empty;
            this.WindowsAuthenticationPassword = string.Empty;
        }

        public string ProductVersion { get; private set; }

        public TeamPulseApplicationAuthenticationMode ApplicationAuthenticationMode { get; set; }

        public string WindowsAuthenticationDomain { get; set; }

        public string WindowsAuthenticationLoginId { get; set; }

        public string WindowsAuthenticationPassword { get; set; }

        public string WindowsAuthenticationAccount
        {
            get
            {
                return string.Format("{0}\\{1}", this.WindowsAuthenticationDomain, this.WindowsAuthenticationLoginId);
            }
        }

        public SqlServerConnectionInfo SqlConnectionInfo { get; private set; }

        /// <summary>
        /// The copy is shallow: the clone points to the same SqlServerConnectionInfo instance, so
        /// connection changes made through either object show up in both. The authentication fields
        /// are copied by value.
        /// </summary>
        public TeamPulseConfigurationInfo Clone()
        {
            return new TeamPulseConfigurationInfo(this.ProductVersion)
            {
                SqlConnectionInfo = this.SqlConnectionInfo,
                ApplicationAuthenticationMode = ApplicationAuthenticationMode,
                WindowsAuthenticationDomain = WindowsAuthenticationDomain,
                WindowsAuthenticationLoginId = WindowsAuthenticationLoginId,
                WindowsAuthenticationPassword = WindowsAuthenticationPassword,
            };
        }
    }
}
