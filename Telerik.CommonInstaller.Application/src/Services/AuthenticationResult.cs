namespace Telerik.CommonInstaller.Application.Services
{
    /// <summary>
    /// Two-valued outcome of an authentication attempt, either success or failure.
    /// </summary>
    public enum AuthenticationResult
    {
        Success,
        Failure
    }
}
