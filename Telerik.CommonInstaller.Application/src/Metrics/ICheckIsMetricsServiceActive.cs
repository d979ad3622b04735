namespace Telerik.CommonInstaller.Application.Metrics
{
    /// <summary>
    /// Tells whether usage metrics may be sent from this machine.
    /// </summary>
    public interface ICheckIsMetricsServiceActive
    {
        bool CheckIsMetricsServiceActive();
    }
}
