namespace Telerik.CommonInstaller.Installation.Exe
{
    using System;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using DialogHandler;
    using Helpers;
    using SystemWrappers.FileSystem;
    using SystemWrappers.Helpers;

    /// <summary>
    /// Used to perform operations with Exe binaries - currently only installation is supported.
    /// </summary>
    public class ExeInstaller
    {
        private readonly DialogHandlerBase dialogHandler;
        private readonly IFileSystemOperator fileSystemOperator;
        private readonly LogFileMerger logFileMerger;
        private readonly string logDirectory;
        /// <summary>
        /// Per-instance guard: a second ExeInstaller can still start a setup while this one waits,
        /// unlike the static flag used by MsiOperator.
        /// </summary>
        private bool installationRunning;

        /// <summary>
        /// Initializes a new instance of the <see cref="ExeInstaller"/> class.
        /// </summary>
        /// <param name="dialogHandler">The <see cref="DialogHandlerBase"/> which handles dialogs and uses a <see cref="IDialogHandlerResolver"/> for showing the appropriate dialog.</param>
        public ExeInstaller(DialogHandlerBase dialogHandler)
            : this(dialogHandler, new FileSystemOperator(), new LogFileMerger(), new DirectoryLocator().GetLogDirectory())
        {
        }

        /// <summary>
        /// Lets the file system, merger and log directory be supplied instead of the defaults built
        /// by the public constructor.
        /// </summary>
        internal ExeInstaller(
            DialogHandlerBase dialogHandler,
            IFileSystemOperator fileSystemOperator,
            LogFileMerger logFileMerger,
            string logDirectory)
        {
            this.dialogHandler = dialogHandler;
            this.fileSystemOperator = fileSystemOperator;
            this.logFileMerger = logFileMerger;
            this.logDirectory = logDirectory;
        }

        /// <summary>
        /// Displays a dialog that informs the user that another MSI is currently running and handles accordingly.
        /// </summary>
        /// <returns>False if the user wants to break, true otherwise</returns>
        public bool EnsureWindowsInstallerNotRunning()
        {
            return new InstallationConcurrencyHelper(this.dialogHandler).EnsureWindowsInstallerNotRunning();
        }

        /// <summary>
        /// Runs the executable file at the given path and waits for installation to complete.
        /// </summary>
        /// <param name="filePath">The path to the executable file.</param>
        /// <param name="arguments">The arguments to pass when running the executable file.</param>
        /// <param name="logFileLocations">Logs to be merged to a specific log file. If only one provided then it's copied to the target log file.</param>
        /// <returns>An object that represents a result of the installation</returns>
        public ExeInstallerResult Install(string filePath, string arguments, string[] logFileLocations = null)
        {
            // A second call on this instance while the first is still waiting is rejected, not
            // queued.
            if (this.installationRunning)
            {
                throw new InvalidOperationException("Installation is already in progress!");
            }

            this.installationRunning = true;

            Process installationProcess = new Process();
            installationProcess.StartInfo.CreateNoWindow = true;
            installationProcess.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            // UseShellExecute must be false for CreateNoWindow to take effect, so the setup starts
            // without a console window.
            installationProcess.StartInfo.UseShellExecute = false;
            installationProcess.EnableRaisingEvents = true;
            installationProcess.StartInfo.FileName = filePath;
            // Environment variables such as %TEMP% are expanded before launch. The failure message
            // below shows the unexpanded arguments.
            installationProcess.StartInfo.Arguments = this.DetokenizeString(arguments ?? string.Empty);

            try
            {
                installationProcess.Start();
                // Blocks the calling thread until the setup exits; there is no timeout.
                installationProcess.WaitForExit();
            }
            catch (Exception ex)
            {
                // The flag is reset before throwing so this instance can run another setup after a
                // failed start.
                this.installationRunning = false;                
                // Trim drops the trailing space left by an empty or null arguments string, e.g.
                // "setup.exe ".
                throw new ExeInstallerException(string.Format("Installation failed. Command executed: {0} {1}", filePath, arguments).Trim(), ex);
            }

            this.installationRunning = false;
            
            if (installationProcess.ExitCode == 0)
            {
                return new ExeInstallerResult(ExeInstallerResult.ResultType.Success, installationProcess.ExitCode);
            }

            // 3010 is the Windows Installer code for success with a restart required, so it is not
            // reported as Failure.
            if (installationProcess.ExitCode == (int)InstallerErrorCodes.ERROR_SUCCESS_REBOOT_REQUIRED)
            {
                return new ExeInstallerResult(ExeInstallerResult.ResultType.RestartRequired, installationProcess.ExitCode);
            }

            // Logs are gathered only on failure. If none of the listed logs exist, or merging
            // throws, the result has no log path.
            if (logFileLocations != null && logFileLocations.Length > 0)
            {
                var logs = this.DetokenizePaths(logFileLocations);
                var targetLogFile = this.GetLogFilePath(Path.GetFileNameWithoutExtension(filePath));

                if (this.logFileMerger.TryMergeLogFiles(logs, targetLogFile))
                {
                    return new ExeInstallerResult(ExeInstallerResult.ResultType.Failure, installationProcess.ExitCode, targetLogFile);
                }
            }
            
            return new ExeInstallerResult(ExeInstallerResult.ResultType.Failure, installationProcess.ExitCode);
        }

        /// <summary>
        /// Expands environment variables in each path into a new array; the input array is left
        /// unchanged.
        /// </summary>
        private string[] DetokenizePaths(string[] strings)
        {
            string[] expandedStrings = new string[strings.Length];

            for (int i = 0; i < strings.Length; i++)
            {
                expandedStrings[i] = this.DetokenizeString(strings[i]);
            }

            return expandedStrings;
        }

        private string DetokenizeString(string s)
        {
            return Environment.ExpandEnvironmentVariables(s);
        }

        private string GetLogFilePath(string suffix)
        {
            // One name per executable per day, e.g. C:\x\setup.exe gives exe_log_<date>_setup.log.
            // A second failure on the same day overwrites the earlier merged log.
            var logFileName = string.Format(
                "exe_log_{0}_{1}.log",
                DateTime.Now.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
                suffix);

            // Created on demand so the merger has a folder to write into.
            if (!this.fileSystemOperator.DirectoryExists(this.logDirectory))
            {
                this.fileSystemOperator.CreateDirectory(this.logDirectory);
            }

            return Path.Combine(this.logDirectory, logFileName);
        }
    }
}
