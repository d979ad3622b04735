using System.Diagnostics;

namespace Telerik.CommonInstaller.SystemWrappers.OperatingSystem
{
    /// <summary>
    /// Starts a process with the given start options and does not wait for it.
    /// </summary>
    public class ProcessOperator : IProcessOperator
    {
        public void Start(string arguments, bool createNoWindow, string fileName, bool useShellExecute, ProcessWindowStyle windowStyle)
        {
            var startInfo = new ProcessStartInfo(fileName, arguments)
            {
                CreateNoWindow = createNoWindow,
                UseShellExecute = useShellExecute,
                WindowStyle = windowStyle
            };

            using (Process.Start(startInfo))
            {
            }
        }
    }
}
