namespace Telerik.CommonInstaller.Application.Services
{
    /// <summary>
    /// Names four account states, including a distinct value for accounts that do not exist.
    /// </summary>
    public enum AccountStatus
    {
        Activated,
        Deactivated,
        Pending,
        NotExisting
    }
}
