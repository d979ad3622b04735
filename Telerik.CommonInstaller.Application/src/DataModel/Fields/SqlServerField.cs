/*
 * Turns a SQL Server connection choice into MSI command-line properties. The constructor creates a
 * new SqlServerConnectionInfo so GetArguments has one to read even if no caller sets it.
 * GetArguments writes the server, and the login and password only under SQL Server authentication,
 * into an ArgumentsContainer whose text form is the result.
 */
using Telerik.CommonInstaller.DataModels.Installation;
using Telerik.CommonInstaller.Installation.Helpers;

namespace Telerik.CommonInstaller.Application.DataModel.Fields
{
    /// <summary>
    /// The SQL Server an MSI package uses: the server always, and the login and password only
    /// with SQL Server authentication, each under the installer property its field info names.
    /// </summary>
    public class SqlServerField : Field
    {
        public SqlServerField(SqlServerInputFieldInfo fieldInfo)
            : base(fieldInfo)
        {
            this.SqlServerConnectionInfo = new SqlServerConnectionInfo();
        }

        public SqlServerConnectionInfo SqlServerConnectionInfo { get; set; }

        public string ValidationErrorMessage { get; set; }

        public bool IgnoreValidationError { get; set; }

        public override string GetArguments()
        {
            // The cast relies on the field having been built through the constructor, which takes
            // only a SqlServerInputFieldInfo.
            var fieldInfo = (SqlServerInputFieldInfo)this.FieldInfo;
            var container = new ArgumentsContainer();

            TrySetValue(fieldInfo.SqlInstanceProperty, this.SqlServerConnectionInfo.SqlServer, container);

            // Under Windows authentication the login and password are left out, so a login typed
            // in earlier never reaches the installer.
            if (this.SqlServerConnectionInfo.AuthenticationMode == SqlServerAuthenticationMode.SqlServer)
            {
                TrySetValue(fieldInfo.SqlUsernameProperty, this.SqlServerConnectionInfo.SqlServerAuthenticationLoginId, container);
                TrySetValue(fieldInfo.SqlPasswordProperty, this.SqlServerConnectionInfo.SqlServerAuthenticationPassword, container);
            }

            return container.ToString();
        }

        private static void TrySetValue(string propertyName, string value, ArgumentsContainer container)
        {
            // A property name that is null or empty in the field info leaves that value out; for
            // example, an empty SqlPasswordProperty under SQL Server authentication yields only
            // the server and login.
            if (string.IsNullOrEmpty(propertyName))
            {
                return;
            }

            container[propertyName] = value;
        }
    }
}
