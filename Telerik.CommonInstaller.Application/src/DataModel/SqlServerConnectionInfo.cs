namespace Telerik.CommonInstaller.Application.DataModel
{
    /// <summary>
    /// Information about a Sql Server instance
    /// </summary>
    public class SqlServerConnectionInfo
    {
        /// <summary>
        /// An unset value is reported as "Yes". This means "found" and "status OK" are assumed
        /// until something explicitly sets them.
        /// </summary>
        private const string ServerFoundDefaultValue = "Yes";

        private const string ServerStatusOkDefaultValue = "Yes";

        private string serverFound;

        private string serverStatusOk;

        /// <summary>
        /// Initializes a new instance of the SqlServerConnectionInfo class.
        /// </summary>
        public SqlServerConnectionInfo()
        {
            // The fields start as empty strings so that argument building never receives null for
            // an unset server or login.
            this.SqlServer = string.Empty;
            this.SqlServerAuthenticationLoginId = string.Empty;
            this.SqlServerAuthenticationPassword = string.Empty;
        }

        /// <summary>
        /// Gets or sets Sql Server name for the instance against which the operation will be executed.
        /// </summary>
        public string SqlServer { get; set; }

        /// <summary>
        /// Gets or sets Sql Server Authentication Login Id for the instance against which the operation will be executed. 
        /// If the authentication mode is Windows authentication, this property should be empty.
        /// </summary>
        public string SqlServerAuthenticationLoginId { get; set; }

        /// <summary>
        /// Gets or sets Sql Server Authentication Password for the instance against which the operation will be executed. 
        /// If the authentication mode is Windows authentication, this property should be empty.
        /// </summary>
        public string SqlServerAuthenticationPassword { get; set; }

        /// <summary>
        /// Gets or sets the Sql Server Authentication Mode for the instance against which the operation will be executed.
        /// </summary>
        public SqlServerAuthenticationMode AuthenticationMode { get; set; }

        /// <summary>
        /// Gets or sets ServerFound property. Used for SetupLogic
        /// </summary>
        public string ServerFound
        {
            get
            {
                // Both null and empty fall back to the default, so setting an empty string cannot
                // clear the value to empty.
                if (string.IsNullOrEmpty(this.serverFound))
                {
                    return ServerFoundDefaultValue;
                }

                return this.serverFound;
            }

            set
            {
                this.serverFound = value;
            }
        }

        /// <summary>
        /// Gets or sets ServerStatusOk property. Used for SetupLogic
        /// </summary>
        public string ServerStatusOk
        {
            get
            {
                if (string.IsNullOrEmpty(this.serverStatusOk))
                {
                    return ServerStatusOkDefaultValue;
                }

                return this.serverStatusOk;
            }

            set
            {
                this.serverStatusOk = value;
            }
        }

        /// <summary>
        /// Clones this instance.
        /// </summary>
        /// <returns>A cloned instance</returns>
        public SqlServerConnectionInfo Clone()
        {
            // ServerFound and ServerStatusOk are not copied, so the clone reports their "Yes"
            // defaults until they are set again.
            return new SqlServerConnectionInfo()
            {
                SqlServer = this.SqlServer,
                SqlServerAuthenticationLoginId = this.SqlServerAuthenticationLoginId,
                SqlServerAuthenticationPassword = this.SqlServerAuthenticationPassword,
                AuthenticationMode = this.AuthenticationMode
            };
        }
    }
}
