namespace Telerik.CommonInstaller.Application.DataModel.Fields
{
    using System;
    using Telerik.CommonInstaller.DataModels.Installation;

    /// <summary>
    /// SQL server installation input field model
    /// </summary>
    public class SqlServerInstallationField : Field
    {
        /// <summary>
        /// These switches are the fixed part of every SQL Server setup command line. The instance
        /// name, and optionally the sysadmin account, are appended after them.
        /// </summary>
        private const string CommonCommandLine = "/q /ACTION=Install /FEATURES=SQL /SQLSVCACCOUNT=\"NT AUTHORITY\\Network Service\" /SQLSVCStartupType=Automatic /AddCurrentUserAsSqlAdmin /ENABLERANU=1 /hideconsole /IACCEPTSQLSERVERLICENSETERMS";

        /// <summary>
        /// Initializes instance of the SqlServerInstallationField class
        /// </summary>
        /// <param name="fieldInfo">The field Info</param>
        public SqlServerInstallationField(SqlServerInstallationInputFieldInfo fieldInfo) : base(fieldInfo)
        {
            this.UseCustomAccount = false;
        }

        /// <summary>
        /// Gets or sets indicator for using custom account for SQL Server operation
        /// </summary>
        public bool UseCustomAccount { get; set; }

        /// <summary>
        /// Gets or sets user domain
        /// </summary>
        public string Domain { get; set; }

        /// <summary>
        /// Gets or sets user name
        /// </summary>
        public string Username { get; set; }

        /// <summary>
        /// Gets or sets SQL instance name
        /// </summary>
        public string InstanceName { get; set; }

        /// <summary>
        /// Retrieves installation arguments for SQL Server
        /// </summary>
        /// <returns>Arguments as string</returns>
        public override string GetArguments()
        {
            // The instance name is required, so an empty name throws instead of producing a
            // command line without /INSTANCENAME.
            if (string.IsNullOrEmpty(this.InstanceName))
            {
                throw new ArgumentException("SQL server installation InstanceName is null or empty.");
            }

            string arguments = string.Join(" ", new string[] { CommonCommandLine, string.Format("/INSTANCENAME={0}", this.InstanceName) });

            if (this.UseCustomAccount)
            {
                // Domain and user name are checked only when the custom account is enabled.
                // Otherwise they are ignored.
                if (string.IsNullOrEmpty(this.Domain) || string.IsNullOrEmpty(this.Username))
                {
                    throw new ArgumentException("Domain name and/or user name provided to SQL server installation is null or empty.");
                }

                // Produces, for example, /SQLSYSADMINACCOUNTS="CORP\jdoe" when Domain is CORP and
                // Username is jdoe.
                arguments = string.Join(" ", new string[] { arguments, string.Format("/SQLSYSADMINACCOUNTS=\"{0}\\{1}\"", this.Domain, this.Username) });
            }

            return arguments;
        }
    }
}
