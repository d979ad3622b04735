namespace Telerik.CommonInstaller.Application.DataModel.Fields
{
    using System.Text;
    using Telerik.CommonInstaller.DataModels.Installation;

    /// <summary>
    /// The LoadTest input field, model in sense MVP pattern
    /// </summary>
    public class LoadTestField : Field
    {
        private const string LoadConfigModeFormatString = "LOAD_CONFIG_MODE=\"{0}\"";

        private const string ControllerHostFormatString = "CONTROLLER_HOST=\"{0}\"";

        private const string ControllerPortFormatString = "CONTROLLER_PORT=\"{0}\"";

        private const string SqlChoiceFormatString = "SQL_CHOICE=\"{0}\"";

        private const string DataSourceFormatString = "DATA_SOURCE=\"{0}\"";

        private const string DbNameFormatString = "DB_NAME=\"{0}\"";

        private const string IntegratedSecurityFormatString = "INTEGRATED_SECURITY=\"{0}\"";

        private const string UsernameFormatString = "SQL_DB_USERNAME=\"{0}\"";

        private const string PasswordFormatString = "SQL_DB_PASSWORD=\"{0}\"";

        private const string ConfigureSqlOption = "ChooseSql";

        private const string DoNotConfigureSqlOption = "NoSql";

        private const string CommandLineSeparator = " ";
        
        /// <summary>
        /// Initializes a new instance of the LoadTestField class.
        /// </summary>
        /// <param name="fieldInfo">The field information</param>
        public LoadTestField(LoadTestFieldInfo fieldInfo) : base(fieldInfo)
        {
            // These defaults come from the field info. IntegratedSecurity starts as true, so no
            // SQL credentials are emitted unless the user turns it off.
            this.DatabaseName = fieldInfo.DatabaseName;
            this.AgentHost = fieldInfo.AgentHost;
            this.AgentPort = fieldInfo.AgentPort;
            this.IntegratedSecurity = true;
        }

        /// <summary>
        /// Gets or sets the database name which should be configured.
        /// </summary>
        public string DatabaseName { get; set; }

        /// <summary>
        /// Gets or sets the LoadTest agent host.
        /// </summary>
        public string AgentHost { get; set; }

        /// <summary>
        /// Gets or sets the LoadTest agent port number.
        /// </summary>
        public int AgentPort { get; set; }

        /// <summary>
        /// Gets or sets the current load configuration mode.
        /// </summary>
        public LoadConfigMode LoadConfigMode { get; set; }

        /// <summary>
        /// Gets or sets a boolean value indicating whether to configure SQL Server or not.
        /// </summary>
        public bool ShouldConfigureSqlServer { get; set; }

        /// <summary>
        /// Gets or sets the SQL server name which should be used for configuration.
        /// </summary>
        public string SqlServer { get; set; }

        /// <summary>
        /// Gets or sets the SQL server password of the developer that will be used during configuration.
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// Gets or sets the SQL server username of the developer that will be used during configuration.
        /// </summary>
        public string Username { get; set; }

        /// <summary>
        /// Gets or sets a boolean value indicating whether to use SQL authentication while configuring SQL server.
        /// </summary>
        public bool IntegratedSecurity { get; set; }
        
        /// <summary>
        /// Determines the arguments which the msiexec.exe process should receive in order to install the product with the current settings.
        /// </summary>
        /// <returns>Arguments for the msiexec process.</returns>
        public override string GetArguments()
        {
            StringBuilder builder = new StringBuilder();
            // The enum name is written as the value, for example LOAD_CONFIG_MODE="AgentOnly".
            // Renaming an enum member therefore changes what the package receives.
            builder.Append(string.Format(LoadConfigModeFormatString, this.LoadConfigMode.ToString()));
            builder.Append(CommandLineSeparator);

            // In AgentOnly mode the agent host and port are emitted under the CONTROLLER_ keys,
            // and SQL settings are never emitted.
            if (this.LoadConfigMode == LoadConfigMode.AgentOnly)
            {
                builder.Append(string.Format(ControllerHostFormatString, this.AgentHost));
                builder.Append(CommandLineSeparator);
                builder.Append(string.Format(ControllerPortFormatString, this.AgentPort));
            }
            else
            {
                // SQL_CHOICE is always written outside AgentOnly mode. It takes the value
                // ChooseSql or NoSql.
                builder.Append(string.Format(SqlChoiceFormatString, this.ShouldConfigureSqlServer ? ConfigureSqlOption : DoNotConfigureSqlOption));

                // The separator is added before each item that follows, so the output has no
                // trailing space.
                if (this.ShouldConfigureSqlServer)
                {
                    builder.Append(CommandLineSeparator);
                    builder.Append(string.Format(DataSourceFormatString, this.SqlServer));
                    builder.Append(CommandLineSeparator);
                    builder.Append(string.Format(DbNameFormatString, this.DatabaseName));
                    builder.Append(CommandLineSeparator);
                    // bool.ToString gives "True" or "False", capitalized.
                    builder.Append(string.Format(IntegratedSecurityFormatString, this.IntegratedSecurity.ToString()));

                    // The user name and password are sent only when integrated security is off.
                    if (!this.IntegratedSecurity)
                    {
                        builder.Append(CommandLineSeparator);
                        builder.Append(string.Format(UsernameFormatString, this.Username));
                        builder.Append(CommandLineSeparator);
                        builder.Append(string.Format(PasswordFormatString, this.Password));
                    }
                }
            }

            return builder.ToString();
        }
    }
}
