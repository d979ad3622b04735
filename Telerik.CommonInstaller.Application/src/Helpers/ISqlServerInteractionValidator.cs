using System;
using Telerik.CommonInstaller.Application.DataModel;

namespace Telerik.CommonInstaller.Application.Helpers
{
    /// <summary>
    /// Checks that a SQL Server can be reached and used by an installer.
    /// </summary>
    public interface ISqlServerInteractionValidator
    {
        bool TestConnection(SqlServerConnectionInfo data);

        bool CheckCanCreateDatabase(SqlServerConnectionInfo data);

        bool CheckDatabaseExists(SqlServerConnectionInfo data, string databaseName);

        bool CheckServerVersion(SqlServerConnectionInfo data, Version minimumVersion);
    }
}
