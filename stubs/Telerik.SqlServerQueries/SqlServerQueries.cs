// Replacement for the vendor's SQL Server query library (Telerik.SqlServerQueries) that the
// database checks of the demos' SQL Server field call. Each check runs one T-SQL query through
// System.Data.SqlClient, its values as parameters.
using System;
using System.Data.SqlClient;

namespace Telerik.SqlServerQueries
{
    /// <summary>
    /// Permission, existence, collation and version checks against a SQL Server.
    /// </summary>
    public static class SqlServerQueries
    {
        public static bool CheckPermissions(string connectionString)
        {
            return ExecuteFlag(connectionString, "SELECT HAS_PERMS_BY_NAME(NULL, NULL, 'CREATE ANY DATABASE')");
        }

        public static bool CheckAlterAnyLoginPermissions(string connectionString)
        {
            return ExecuteFlag(connectionString, "SELECT HAS_PERMS_BY_NAME(NULL, NULL, 'ALTER ANY LOGIN')");
        }

        public static bool CheckDatabaseExists(string databaseName, string connectionString)
        {
            return ExecuteFlag(connectionString, "SELECT COUNT(*) FROM sys.databases WHERE name = @p0", databaseName);
        }

        public static bool CheckDatabaseCollation(string connectionString, string collation)
        {
            return ExecuteFlag(connectionString, "SELECT COUNT(*) FROM sys.fn_helpcollations() WHERE name = @p0", collation);
        }

        public static bool CheckIsUserDatabaseOwner(string user, string connectionString)
        {
            return ExecuteFlag(connectionString, "SELECT IS_ROLEMEMBER('db_owner', @p0)", user);
        }

        public static bool CheckIsUserDatabaseSysAdmin(string connectionString, string user)
        {
            return ExecuteFlag(connectionString, "SELECT IS_SRVROLEMEMBER('sysadmin', @p0)", user);
        }

        public static string GetDatabaseVersion(string connectionString, string databaseName)
        {
            var value = Execute(connectionString, "SELECT CONVERT(nvarchar(128), DATABASEPROPERTYEX(@p0, 'Version'))", databaseName);
            return value == null || value == DBNull.Value ? null : value.ToString();
        }

        private static bool ExecuteFlag(string connectionString, string query, params object[] values)
        {
            var value = Execute(connectionString, query, values);
            return value != null && value != DBNull.Value && Convert.ToInt32(value) > 0;
        }

        private static object Execute(string connectionString, string query, params object[] values)
        {
            using (var connection = new SqlConnection(connectionString))
            using (var command = new SqlCommand(query, connection))
            {
                for (int i = 0; i < values.Length; i++)
                {
                    command.Parameters.AddWithValue("@p" + i, values[i] ?? DBNull.Value);
                }

                connection.Open();
                return command.ExecuteScalar();
            }
        }
    }
}
