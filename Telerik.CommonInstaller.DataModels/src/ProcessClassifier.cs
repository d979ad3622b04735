using System.Collections.Generic;

namespace Telerik.CommonInstaller.DataModels
{
    /// <summary>
    /// Root of the interfering processes file: applications that must be closed before some
    /// products install.
    /// </summary>
    public class ProcessClassifier
    {
        public static ProcessClassifier Empty
        {
            get { return new ProcessClassifier { InterferingProcesses = new List<InterferingProcess>() }; }
        }

        public List<InterferingProcess> InterferingProcesses { get; set; }
    }

    /// <summary>
    /// A process, the application name shown for it and the product codes it interferes with.
    /// </summary>
    public class InterferingProcess
    {
        public string ProcessName { get; set; }

        public string ApplicationName { get; set; }

        public List<string> AffectedProducts { get; set; }
    }
}
