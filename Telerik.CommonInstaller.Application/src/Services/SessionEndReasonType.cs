namespace Telerik.CommonInstaller.Application.Services
{
    /// <summary>
    /// Reason a session ended, with fixed values for success, canceled and failed.
    /// </summary>
    public enum SessionEndReasonType
    {
        Success = 0,
        Canceled = 1,
        Failed = 2,
    }
}
