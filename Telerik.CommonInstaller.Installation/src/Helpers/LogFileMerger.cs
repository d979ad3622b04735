namespace Telerik.CommonInstaller.Installation.Helpers
{
    using System;
    using System.IO;

    /// <summary>
    /// Provides utility methods related to reading, writing and processing log files.
    /// </summary>
    public class LogFileMerger
    {
        /// <summary>
        /// Every merged file is wrapped in these lines, with {0} replaced by its source path, so
        /// each section can be found in the combined log.
        /// </summary>
        internal const string HeaderFormatString = "==================== Start of {0} ====================";
        internal const string FooterFormatString = "==================== End of {0} ====================";

        /// <summary>
        /// Merges all provided log files into a single log file. The original files are not modified or removed. 
        /// The merge is NOT performed in chronological order of the log files.
        /// <remarks>
        /// If only one file exists, then it is simply copied to the target location.
        /// </remarks>
        /// </summary>
        /// <param name="logFilePaths">Log files to be merged.</param>
        /// <param name="targetLogFile">The target location log file path.</param>
        /// <returns>True if merge succeeded, false otherwise.</returns>
        public bool TryMergeLogFiles(string[] logFilePaths, string targetLogFile)
        {
			// Null arguments throw instead of returning false, because they are checked before the
			// try block.
			if (logFilePaths == null)
			{
				throw new ArgumentNullException("logFilePaths");
			}
            
			if (targetLogFile == null)
			{
				throw new ArgumentNullException("targetLogFile");
			}
            
            try
            {
                // if none of the log files exist, return false.
                var noLogExists = true;
                // Stops at the first existing file. An empty array leaves noLogExists true and
                // returns false without creating the target.
                foreach (var logFile in logFilePaths)
                {
                    if (this.CheckFileExists(logFile))
                    {
                        noLogExists = false;
                        break;
                    }
                }

                if (noLogExists)
                {
                    return false;
                }

                // Write to a new unified log file
                this.MergeLogFiles(logFilePaths, targetLogFile);

                // Return true
                return true;
            }
            catch
            {
                // Any read or write failure is reported as false rather than thrown.
                return false;
            }                       
        }

        /// <summary>
        /// Virtual so file access can be replaced. Used for the pre-check and again for each file
        /// during the merge.
        /// </summary>
        protected virtual bool CheckFileExists(string logFile)
        {
            return File.Exists(logFile);
        }

        protected virtual string ReadLockedFile(string filePath)
        {
            var text = string.Empty;
            // FileShare.ReadWrite allows reading a log that another process still holds open for
            // writing.
            using (var fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                using (var stream = new StreamReader(fileStream))
                {
                    text = stream.ReadToEnd();
                }
            }

            return text;
        }

        protected virtual TextWriter GetTextWriter(string file)
        {
            return new StreamWriter(file);
        }
        
        private void MergeLogFiles(string[] logFilePaths, string targetLogFile)
        {
            var sw = this.GetTextWriter(targetLogFile);
            foreach (var logFile in logFilePaths)
            {
                // Files that are missing at merge time are skipped, so sections appear only for
                // existing files, in the order given.
                if (!this.CheckFileExists(logFile))
                {
                    continue;
                }
                
                // The header constant is used as a format string, with the log path as {0}.
                sw.WriteLine(HeaderFormatString, logFile);
                sw.WriteLine(this.ReadLockedFile(logFile));
                sw.WriteLine(FooterFormatString, logFile);
            }
            
            sw.Close();
        }

    }
}
