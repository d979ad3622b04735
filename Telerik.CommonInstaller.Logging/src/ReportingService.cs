/*
 * Writes each report to its own file named by the current local time to the millisecond, resolved
 * against the working directory; write failures are logged, not thrown.
 */
using System;
using System.Globalization;
using System.IO;

namespace Telerik.CommonInstaller.Logging
{
    public class ReportingService : IReportingService
    {
        public ReportingService()
        {
            Logger = new LoggingService();
        }

        /// <summary>
        /// Subclasses can replace the logger after construction.
        /// </summary>
        protected ILoggingService Logger { get; set; }

        public void SendReport(string report)
        {
            try
            {
                File.WriteAllText(GetUniqueFileName(), report);
            }
            catch (Exception ex)
            {
                string logMessage = string.Format("Failed to send a report.\n\n{0}", ex.ToString());
                Logger.LogError(logMessage);
            }
        }

        protected virtual string GetUniqueFileName()
        {
            return System.DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss-fff", CultureInfo.InvariantCulture.DateTimeFormat);
        }
    }
}
