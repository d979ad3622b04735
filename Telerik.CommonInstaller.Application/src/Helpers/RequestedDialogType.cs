namespace Telerik.CommonInstaller.Application.Helpers
{
    /// <summary>
    /// The kind of dialog the user is asked to answer.
    /// </summary>
    public enum RequestedDialogType
    {
        Default,
        DownloadRetryRequest,
        InstallationInProgress,
        RestartRequired,
        RetryCancel,
        RetryCancelMinimize,
        Error
    }
}
