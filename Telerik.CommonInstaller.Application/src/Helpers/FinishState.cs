namespace Telerik.CommonInstaller.Application.Helpers
{
    /// <summary>
    /// How a finished action, or a whole installation, ended.
    /// </summary>
    public enum FinishState
    {
        Success,
        Failed,
        Cancelled
    }
}
