/*
 * Checks a SQL Server target described by a SqlServerConnectionInfo: whether it can be reached,
 * its version, permissions, collation, current login and database state. Every method except
 * CheckIsUserDatabaseOwner first builds a connection string with GetConnectionString. It then
 * either opens a SqlConnection itself or hands the string to the SqlServerQueries helpers. Only
 * TestConnection catches exceptions; the other methods have no catch of their own.
 */
using System;
using System.Data.SqlClient;
using Telerik.CommonInstaller.Application.DataModel;
using Telerik.SqlServerQueries;

namespace Telerik.CommonInstaller.Application.Helpers
{
    public class SqlServerInteractionValidator : ISqlServerInteractionValidator
    {
        public bool TestConnection(SqlServerConnectionInfo data)
        {
            // Opening and disposing the connection is the whole test. Any exception, such as an
            // unknown server, a failed login or the 15-second connect timeout, yields false
            // instead of propagating.
            try
            {
                var connectionString = this.GetConnectionString(data);
                using (var connection = new SqlConnection(connectionString))
                {
                    connection.Open();
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        public bool CheckCanCreateDatabase(SqlServerConnectionInfo data)
        {
            var connectionString = this.GetConnectionString(data);
            return SqlServerQueries.SqlServerQueries.CheckPermissions(connectionString);
        }

        public bool CheckDatabaseExists(SqlServerConnectionInfo data, string databaseName) 
        {
            var connectionString = this.GetConnectionString(data);
            return SqlServerQueries.SqlServerQueries.CheckDatabaseExists(databaseName, connectionString);
        }


        public bool CheckCanAlterAnyLogin(SqlServerConnectionInfo data)
        {
           var connectionString = this.GetConnectionString(data);
           return SqlServerQueries.SqlServerQueries.CheckAlterAnyLoginPermissions(connectionString);
        }

        public bool CheckServerVersion(SqlServerConnectionInfo data, Version minimumVersion)
        {
            var connectionString = this.GetConnectionString(data);
            using (var connection = new SqlConnection(connectionString))
            {
                connection.Open();
                // GetServerVersion opens a second connection of its own, so the connection opened
                // here only shows that the server is reachable first. For example, a server at
                // 13.0.5026 against a minimum of 12.0 returns true.
                Version connectedSqlVersion = GetServerVersion(data);
                if (connectedSqlVersion >= minimumVersion)
                {
                    return true;
                }

                return false;
            }
        }

        public Version GetServerVersion(SqlServerConnectionInfo data)
        {
            var connectionString = this.GetConnectionString(data);
            using (var connection = new SqlConnection(connectionString))
            {
                connection.Open();
                // ServerVersion is a dotted string such as 13.00.5026, which the Version
                // constructor parses as 13.0.5026; a string not in that format throws.
                return new Version(connection.ServerVersion);  
            }
        }

        public bool TestDatabaseCollation(SqlServerConnectionInfo data, string collation)
        {
            var connectionString = this.GetConnectionString(data);
            return SqlServerQueries.SqlServerQueries.CheckDatabaseCollation(connectionString, collation);
        }

        public bool GetCurrentUser(SqlServerConnectionInfo data, out string currentUser)
        {
            currentUser = string.Empty;
            var connectionString = this.GetConnectionString(data);
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                connection.Open();
                using (SqlCommand cmd = new SqlCommand("SELECT SYSTEM_USER", connection))
                {
                    // SYSTEM_USER yields the login name of this session, and the method returns
                    // false only when that name is an empty string.
                    currentUser = cmd.ExecuteScalar().ToString();
                    if (string.IsNullOrEmpty(currentUser))
                    {
                        return false;
                    }

                    return true;
                }
            }
        }

        /// <summary>
        /// Unlike the other checks, this one takes a ready connection string, so the caller decides
        /// the server, credentials and database it targets.
        /// </summary>
        public bool CheckIsUserDatabaseOwner(string user, string connectionString)
        {
            return SqlServerQueries.SqlServerQueries.CheckIsUserDatabaseOwner(user, connectionString);
        }

        public bool CheckIsUserDatabaseSysAdmin(SqlServerConnectionInfo data, string user)
        {
            var connectionString = this.GetConnectionString(data);
            return SqlServerQueries.SqlServerQueries.CheckIsUserDatabaseSysAdmin(connectionString, user);
        }

        public string GetDatabaseVersion(SqlServerConnectionInfo data, string databaseName)
        {
            var connectionString = this.GetConnectionString(data);
            return SqlServerQueries.SqlServerQueries.GetDatabaseVersion(connectionString, databaseName);
        }

        private string GetConnectionString(SqlServerConnectionInfo data)
        {
            // No initial catalog is set, so each connection opens the login's default database.
            SqlConnectionStringBuilder connectionStringBuilder = new SqlConnectionStringBuilder();
            connectionStringBuilder.DataSource = data.SqlServer;

            // Windows authentication uses the identity of the running process and ignores the
            // stored login and password. Any other mode sends those two values as SQL Server
            // credentials.
            if (data.AuthenticationMode == SqlServerAuthenticationMode.WindowsAuthentication)
            {
                connectionStringBuilder.IntegratedSecurity = true;

            }
            else
            {
                connectionStringBuilder.UserID = data.SqlServerAuthenticationLoginId;
                connectionStringBuilder.Password = data.SqlServerAuthenticationPassword;
            }

            connectionStringBuilder.ConnectTimeout = 15;
            return connectionStringBuilder.ConnectionString;

        }
    }
}
