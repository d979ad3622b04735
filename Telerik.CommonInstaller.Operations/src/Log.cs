/*
 * Static text logger that stays silent until LogFileLocation is assigned, because the setter is
 * the only place that enables logging. Each Write then creates the folder and file if needed,
 * opens the file in append mode, writes one line and closes it again.
 */
using System.IO;

namespace Telerik.CommonInstaller.Operations
{
    public class Log
    {
        private static string logFileLocation;
        private static bool loggingEnabled;

        public static string LogFileLocation
        {
            get { return logFileLocation; }
            set
            {
                logFileLocation = value;
                loggingEnabled = true;
            }
        }

        public static void Write(string message)
        {
            if (!loggingEnabled)
            {
                return;
            }

            EnsureLogFile();

            // Append mode plus opening per call means earlier lines are kept, and the file is not
            // held open between writes.
            using (TextWriter sw = new StreamWriter(LogFileLocation, true))
            {
                sw.WriteLine(message);
            }
        }

        private static void EnsureLogFile()
        {
            var fileInfo = new FileInfo(LogFileLocation);
            // Directory is taken from the full path, so a log path in a not-yet-existing folder
            // gets that folder created first.
            var directoryName = fileInfo.Directory.FullName;

            if (!Directory.Exists(directoryName))
            {
                Directory.CreateDirectory(directoryName);
            }

            if (!File.Exists(LogFileLocation))
            {
                File.Create(LogFileLocation).Close();
            }
        }
    }
}
