/*
 * Telemetry event that opens a session, carrying the machine id and thumbprint together with the
 * full installer configuration. The service serializes it with ProducAdditionalInfoTrimmer, the
 * only event given an extra converter.
 */
using System;
using Telerik.CommonInstaller.DataModels;

namespace Telerik.CommonInstaller.DataAccess.Events
{
    public class SessionStart : ILogEvent
    {
        public SessionStart(DownloadsInstallerInfo info, Guid machineId, string machineThumbprint)
        {
            MachineGuid = machineId;
            MachineThumbprint = machineThumbprint;
            InstallerConfiguration = info;
        }

        public Guid MachineGuid { get; private set; }
        public string MachineThumbprint { get; private set; }
        public DownloadsInstallerInfo InstallerConfiguration { get; private set; }

        public string GetLogType()
        {
            return "SessionStart";
        }
    }
}
