namespace Telerik.CommonInstaller.Application.Metrics
{
    /// <summary>
    /// The analytics application key and the flows the installer reports.
    /// </summary>
    public interface IMetricsSettings
    {
        string AppKey { get; }

        string AggregateFlow { get; }

        string SpecificFlow { get; }
    }
}
