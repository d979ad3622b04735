namespace Telerik.CommonInstaller.SystemWrappers.OperatingSystem
{
    /// <summary>
    /// Tells whether a process is running.
    /// </summary>
    public interface IProcessDetector
    {
        bool DetectRunningProcess(string processName);
    }
}
