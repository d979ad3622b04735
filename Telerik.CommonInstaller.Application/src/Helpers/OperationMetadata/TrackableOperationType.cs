namespace Telerik.CommonInstaller.Application.Helpers.OperationMetadata
{
    /// <summary>
    /// The kind of work a tracked operation does.
    /// </summary>
    public enum TrackableOperationType
    {
        Download,
        Installation,
        Uninstallation
    }
}
