using System.Diagnostics;

namespace Telerik.CommonInstaller.SystemWrappers.OperatingSystem
{
    /// <summary>
    /// Looks for a running process by its name, without the ".exe" extension.
    /// </summary>
    public class ProcessDetector : IProcessDetector
    {
        public bool DetectRunningProcess(string processName)
        {
            var processes = Process.GetProcessesByName(processName);
            foreach (var process in processes)
            {
                process.Dispose();
            }

            return processes.Length > 0;
        }
    }
}
