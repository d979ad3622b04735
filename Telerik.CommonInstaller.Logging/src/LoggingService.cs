/*
 * Appends timestamped entries, tagged Information or Error, to one text file in the directory the
 * locator returns, creating that directory when it is absent. Both public methods go through a
 * single locked writer, so entries from concurrent calls in this process are written one at a
 * time.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using Telerik.CommonInstaller.SystemWrappers.Helpers;

namespace Telerik.CommonInstaller.Logging
{
    public class LoggingService : ILoggingService
    {
        /// <summary>
        /// Static, so all instances share one lock on the same file.
        /// </summary>
        private static readonly object loggingServiceLock = new object();
        private static readonly string logFileName = "TelerikInstallerLog.txt";

        public void LogMessage(string message)
        {
            LogEntry(message, "Information");
        }

        public void LogError(string errorMessage)
        {
            LogEntry(errorMessage, "Error");
        }

        private void LogEntry(string message, string type)
        {
            lock (loggingServiceLock)
            {
                try
                {
                    // Invariant culture keeps the timestamp format independent of regional
                    // settings.
                    string now = DateTime.Now.ToString(CultureInfo.InvariantCulture);
                    string logDirectory = new DirectoryLocator().GetLogDirectory();
                    if (!Directory.Exists(logDirectory))
                    {
                        Directory.CreateDirectory(logDirectory);
                    }
                    string filename = Path.Combine(logDirectory, logFileName);

                    var builder = new StringBuilder();
                    // Each entry is a header line, the message, then a blank separator line.
                    builder.AppendLine(string.Format("{0} - {1}", now, type));
                    builder.AppendLine(message);
                    builder.AppendLine();

                    File.AppendAllText(filename, builder.ToString());
                }
                catch
                {
                    // Disregard errors
                }
            }
        }
    }
}
