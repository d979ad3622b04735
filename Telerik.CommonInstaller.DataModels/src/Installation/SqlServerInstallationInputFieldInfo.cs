namespace Telerik.CommonInstaller.DataModels.Installation
{
    /// <summary>
    /// Marks an EXE installer of SQL Server, whose command line the application builds.
    /// </summary>
    public class SqlServerInstallationInputFieldInfo : InputFieldInfo
    {
    }
}
