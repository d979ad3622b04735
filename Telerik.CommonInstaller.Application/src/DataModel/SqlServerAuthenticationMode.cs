namespace Telerik.CommonInstaller.Application.DataModel
{
    /// <summary>
    /// How an installer connects to SQL Server.
    /// </summary>
    public enum SqlServerAuthenticationMode
    {
        WindowsAuthentication,
        SqlServer
    }
}
