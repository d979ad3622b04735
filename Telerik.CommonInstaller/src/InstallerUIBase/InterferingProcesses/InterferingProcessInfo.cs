/*
 * Pairs a process name with an application name. InterferingProcessRetriever creates one per XML
 * entry, and both values are fixed after construction.
 */
namespace Telerik.CommonInstaller.InstallerUIBase.InterferingProcesses
{
    public class InterferingProcessInfo
    {
        public InterferingProcessInfo(string processName, string applicationName)
        {
            this.ProcessName = processName;
            this.ApplicationName = applicationName;
        }
        
        public string ProcessName { get; private set; }
        public string ApplicationName { get; private set; }

    }
}
