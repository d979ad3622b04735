/*
 * Edits one SQL Server connection shared by a set of SqlServerField objects, checks it, and writes
 * it back to them. The constructor clones the first field's connection info into a private working
 * copy, and the server, login, password and authentication mode properties all read and write that
 * copy. Validate first checks the typed input and, only if that passes, contacts the server to
 * test the connection, the version, and whether the database exists or can be created. Every
 * failure is reported under two error keys: the server field, and a generic key holding the
 * fields' own validation messages. UpdateField then pushes a separate clone of the working copy
 * into every field.
 */
namespace Telerik.CommonInstaller.InstallerUIBase.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Data.SqlClient;
    using System.Linq;
    using System.Text;
    using Telerik.CommonInstaller.Application.DataModel;
    using Telerik.CommonInstaller.Application.DataModel.Fields;
    using Telerik.CommonInstaller.Application.Helpers;
    using Telerik.CommonInstaller.DataAccess.Helpers;

    public class SqlServerFieldViewModel : ViewModelBase
    {
        /// <summary>
        /// Error key that SetSqlError fills with the combined field messages and that ClearErrors
        /// empties.
        /// </summary>
        protected const string GenericValidationErrorKey = "GenericValidationError";

        private const string SqlServerFieldName = "SqlServer";

        /// <summary>
        /// Database looked up by CheckDatabaseExists; create permission is tested only when this
        /// database is missing.
        /// </summary>
        private const string DatabaseName = "AdventureWorks";

        /// <summary>
        /// Parsed into a Version on each interaction check and passed to CheckServerVersion as the
        /// minimum accepted server version.
        /// </summary>
        private const string MssqlMinimumMajorVersion = "9.0";



        private readonly IEnumerable<SqlServerField> sqlServerFields;

        private readonly ISqlServerInteractionValidator sqlServerInteractionValidator;



        /// <summary>
        /// Working copy of the connection settings; edits reach the fields only when UpdateField
        /// copies it out.
        /// </summary>
        private readonly SqlServerConnectionInfo connectionInfo;

        private bool isSqlServerConfigurationRequired;



        /// <summary>
        /// Cached combined message; it is rebuilt only while it is null or empty, so once non-empty
        /// it is not refreshed.
        /// </summary>
        private string genericValidationErrorMessage;



        /// <summary>
        /// Throws ArgumentException when the sequence is empty; only the first field's connection
        /// info seeds the working copy.
        /// </summary>
        public SqlServerFieldViewModel(IEnumerable<SqlServerField> sqlServerFields)
        {
            this.sqlServerFields = sqlServerFields;
            this.sqlServerInteractionValidator = new SqlServerInteractionValidator();

            SqlServerField firstField = this.sqlServerFields.FirstOrDefault();
            if (firstField == null)
            {
                throw new ArgumentException("At lease one instance of SqlServerField instance is required.");
            }

            // Cloned so edits in this view model do not change the field's own object before
            // UpdateField runs.
            this.connectionInfo = firstField.SqlServerConnectionInfo.Clone();

            this.LocalSqlServers = SqlServerInstanceLister.GetLocalInstances(true).
                                                           OrderBy(x => x).
                                                           ToArray();

            // Preselects the first instance after sorting, which replaces any server name taken
            // from the cloned connection info.
            if (LocalSqlServers.Count > 0)
            {
                SqlServer = LocalSqlServers[0];
            }
        }

        /// <summary>
        /// When false, Validate clears both error keys and never contacts the server.
        /// </summary>
        public bool IsSqlServerConfigurationRequired
        {
            get
            {
                return this.isSqlServerConfigurationRequired;
            }

            set
            {
                if (this.isSqlServerConfigurationRequired == value)
                {
                    return;
                }

                this.isSqlServerConfigurationRequired = value;

                RaisePropertyChanged("IsSqlServerConfigurationRequired");
            }
        }

        public IList<string> LocalSqlServers
        {
            get;
            private set;
        }

        public string SqlServer
        {
            get
            {
                return this.connectionInfo.SqlServer;
            }

            set
            {
                if (this.connectionInfo.SqlServer == value)
                {
                    return;
                }

                this.connectionInfo.SqlServer = value;
            }
        }

        public string SqlServerAuthenticationLoginId
        {
            get
            {
                return this.connectionInfo.SqlServerAuthenticationLoginId;
            }

            set
            {
                if (this.connectionInfo.SqlServerAuthenticationLoginId == value)
                {
                    return;
                }

                this.connectionInfo.SqlServerAuthenticationLoginId = value;
            }
        }

        public string SqlServerAuthenticationPassword
        {
            get
            {
                return this.connectionInfo.SqlServerAuthenticationPassword;
            }

            set
            {
                if (this.connectionInfo.SqlServerAuthenticationPassword == value)
                {
                    return;
                }

                this.connectionInfo.SqlServerAuthenticationPassword = value;
            }
        }

        /// <summary>
        /// Unlike the three string properties above, this setter raises a change notification,
        /// since the credential requirement depends on the mode.
        /// </summary>
        public SqlServerAuthenticationMode AuthenticationMode
        {
            get
            {
                return this.connectionInfo.AuthenticationMode;
            }

            set
            {
                if (this.connectionInfo.AuthenticationMode == value)
                {
                    return;
                }

                this.connectionInfo.AuthenticationMode = value;

                RaisePropertyChanged("AuthenticationMode");
            }
        }

        /// <summary>
        /// True only when every field has IgnoreValidationError set; one field without it makes the
        /// result false.
        /// </summary>
        public bool IgnoreValidationError
        {
            get
            {
                if (this.sqlServerFields.All(f => f.IgnoreValidationError))
                {
                    return true;
                }

                return false;
            }
        }

        public string GenericValidationErrorMessage
        {
            get
            {
                if (string.IsNullOrEmpty(this.genericValidationErrorMessage))
                {
                    this.genericValidationErrorMessage = GetGenericValidationErrorMessage();
                }

                return this.genericValidationErrorMessage;
            }
        }

        /// <summary>
        /// Input checks run before the server is contacted, so an empty server name or missing
        /// credentials never lead to a connection attempt.
        /// </summary>
        public void Validate()
        {
            if (!IsSqlServerConfigurationRequired)
            {
                ClearErrors();

                return;
            }

            bool isValid = ValidateInputFields();
            if (isValid)
            {
                ValidateSqlServerInteraction();
            }
        }

        public void UpdateField()
        {
            foreach (SqlServerField field in this.sqlServerFields)
            {
                field.SqlServerConnectionInfo = this.connectionInfo.Clone();
            }
        }

        /// <summary>
        /// Appends each non-empty field message followed by a line break; for messages "A" and "B"
        /// the result is "A", newline, "B", newline, and with no messages it is an empty string.
        /// </summary>
        protected string GetGenericValidationErrorMessage()
        {
            var builder = new StringBuilder();

            foreach (SqlServerField field in this.sqlServerFields)
            {
                if (!string.IsNullOrEmpty(field.ValidationErrorMessage))
                {
                    builder.AppendLine(field.ValidationErrorMessage);
                }
            }

            return builder.ToString();
        }

        /// <summary>
        /// Example: with SqlServer authentication, a login id set and an empty password, this sets
        /// the credentials error and returns false.
        /// </summary>
        private bool ValidateInputFields()
        {
            if (string.IsNullOrEmpty(this.SqlServer))
            {
                SetSqlError("SQL server is required.");

                return false;
            }

            if (AuthenticationMode == SqlServerAuthenticationMode.SqlServer)
            {
                if (string.IsNullOrEmpty(this.SqlServerAuthenticationLoginId) ||
                    string.IsNullOrEmpty(this.SqlServerAuthenticationPassword))
                {
                    SetSqlError("Server authentication credentials are required.");

                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Checks run in order and stop at the first failure: connection, then version, then the
        /// database or create permission; only full success clears the errors.
        /// </summary>
        private bool ValidateSqlServerInteraction()
        {
            if (!this.sqlServerInteractionValidator.TestConnection(this.connectionInfo))
            {
                SetSqlError("Could not establish connection to SQL server.");

                return false;
            }

            if (!this.sqlServerInteractionValidator.CheckServerVersion(this.connectionInfo, new Version(MssqlMinimumMajorVersion)))
            {
                SetSqlError("Supported SQL Server versions are MSSQL2005 or later.");

                return false;
            }

            // Only the database checks sit inside this try; a SqlException here is reported and
            // its message becomes the shown error.
            try
            {
                // Because of the short-circuit, create permission is checked only when the
                // database does not already exist.
                if (!this.sqlServerInteractionValidator.CheckDatabaseExists(this.connectionInfo, DatabaseName) && 
                    !this.sqlServerInteractionValidator.CheckCanCreateDatabase(this.connectionInfo))
                {
                    SetSqlError("CREATE DATABASE permission in database master required.");

                    return false;
                }
            }
            catch (SqlException exception)
            {
                var reporter = new HandledErrorMetricsReporter();
                reporter.ReportAsync(exception, "SqlServerInteractionError");

                SetSqlError(exception.Message);

                return false;
            }

            ClearErrors();

            return true;
        }

        /// <summary>
        /// Puts the message under the server field key and refreshes the generic key with the
        /// fields' combined messages.
        /// </summary>
        private void SetSqlError(string error)
        {
            SetError(SqlServerFieldName, error);
            SetError(GenericValidationErrorKey, GenericValidationErrorMessage);
        }

        private void ClearErrors()
        {
            ClearError(SqlServerFieldName);
            ClearError(GenericValidationErrorKey);
        }
    }
}
