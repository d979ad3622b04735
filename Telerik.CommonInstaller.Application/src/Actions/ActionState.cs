namespace Telerik.CommonInstaller.Application.Actions
{
    /// <summary>
    /// The state of an install action, derived from the states of its operations.
    /// </summary>
    public enum ActionState
    {
        NotStarted,
        InProgress,
        Completed,
        Cancelled,
        Failed
    }
}
