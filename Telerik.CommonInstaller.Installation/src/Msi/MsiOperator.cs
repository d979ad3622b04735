/*
 * Runs MSI installs and uninstalls through a Windows Installer wrapper, one at a time per process,
 * while routing the engine's UI messages either to a progress counter or to the dialog handler.
 * The public RunOperation picks Install or Uninstall by the info's runtime type; each builds an
 * optional dated log path and a deferred action. The private RunOperation then claims a static
 * lock-guarded flag, enables logging, starts the message listener, invokes the action and maps
 * installer exceptions to a result type. While the action runs, OnMsiMessageReceived feeds
 * progress messages to the counter, whose ProgressChanged event is re-raised with this operator as
 * sender; cancellation is a flag answered with Cancel on the next non-dialog message.
 */
namespace Telerik.CommonInstaller.Installation.Msi
{
    using System;
    using System.Globalization;
    using System.IO;
    using DialogHandler;
    using Helpers;
    using Microsoft.Deployment.WindowsInstaller;
    using Msi.ProgressHandling;
    using MsiWrappers.WindowsInstaller;
    using SystemWrappers.FileSystem;
    using SystemWrappers.Helpers;

    /// <summary>
    /// Used to perform operations with MSI files - installation or uninstallation.
    /// </summary>
    public class MsiOperator
    {
        /// <summary>
        /// Static, so the in-progress check spans every MsiOperator instance in the process, not
        /// only this one.
        /// </summary>
        private static readonly object operationLock = new object();
        private readonly DialogHandlerBase dialogHandler;
        private readonly IMsiProgressCounter progressCounter;
        private readonly IFileSystemOperator fileSystemOperator;
        private readonly IWindowsInstallerOperator windowsInstallerOperator;
        private readonly IMessageListener installerMessageListener;
        /// <summary>
        /// Created once from OnMsiMessageReceived in the constructor and handed to the listener on
        /// every run.
        /// </summary>
        private readonly ExternalUIHandler messageReceivedHandler;
        private readonly string logDirectory;
        /// <summary>
        /// Set by CancelCurrentOperation, reset at the start of each run, and read only when a
        /// non-dialog message arrives.
        /// </summary>
        private bool isCancellationPending;

        /// <summary>
        /// Initializes a new instance of the <see cref="MsiOperator"/> class.
        /// Note: you should always ensure you can proceed with an operation by calling <see cref="EnsureWindowsInstallerNotRunning"/>.
        /// </summary>
        /// <param name="dialogHandler">The <see cref="DialogHandlerBase"/> which handles dialogs and uses a <see cref="IDialogHandlerResolver"/> for showing the appropriate dialog.</param>
        public MsiOperator(DialogHandlerBase dialogHandler)
            : this(dialogHandler, new MsiProgressCounter(), new FileSystemOperator(), new DirectoryLocator().GetLogDirectory(),  new WindowsInstaller(), MsiInstallerMessageListener.Instance)
        {
        }

        internal MsiOperator(
            DialogHandlerBase dialogHandler,
            IMsiProgressCounter progressCounter,
            IFileSystemOperator fileSystemOperator,
            string logDirectory,
            IWindowsInstallerOperator windowsInstallerOperator,
            IMessageListener installerMessageListener)
        {
            this.dialogHandler = dialogHandler;
            this.progressCounter = progressCounter;
            this.fileSystemOperator = fileSystemOperator;
            this.windowsInstallerOperator = windowsInstallerOperator;
            this.installerMessageListener = installerMessageListener;
            
            this.messageReceivedHandler = this.OnMsiMessageReceived;
            // Subscribed for the lifetime of this operator; the counter's events are re-raised
            // through OnProgressChanged.
            this.progressCounter.ProgressChanged += this.OnProgressChanged;
            this.logDirectory = logDirectory;
        }

        /// <summary>
        /// Notifies whenever progress for an operation is made.
        /// </summary>
        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;

        /// <summary>
        /// Gets a value indicating whether an operation is in progress.
        /// </summary>
        public static bool IsOperationInProgress { get; private set; }

        /// <summary>
        /// Displays a dialog that informs the user that another MSI is currently running and handles accordingly.
        /// </summary>
        /// <returns>False if the user wants to break, true otherwise</returns>
        /// <remarks>This method should always be invoked before calling install or uninstall.</remarks>
        public bool EnsureWindowsInstallerNotRunning()
        {
            return new InstallationConcurrencyHelper(this.dialogHandler).EnsureWindowsInstallerNotRunning();
        }

        /// <summary>
        /// Runs an operation by using the specified operation info.
        /// </summary>
        /// <param name="operationInfo">Instance of a class that holds information for the operation that has to be executed.</param>
        /// <returns>Instance of a class that holds information for the result of the operation.</returns>
        /// <remarks>Operations are exclusive, so no two MSIs will be run simultaneously.</remarks>
        public MsiOperationResult RunOperation(MsiOperationInfo operationInfo)
        {
            // MsiInstallationInfo is tested first, so its subclasses, the repair and custom
            // installation infos, also run as installs.
            var installationInfo = operationInfo as MsiInstallationInfo;
            if (installationInfo != null)
            {
                return this.Install(installationInfo);
            }

            var uninstallationInfo = operationInfo as MsiUninstallationInfo;
            if (uninstallationInfo != null)
            {
                return this.Uninstall(uninstallationInfo);
            }

            // Any MsiOperationInfo that is neither an installation nor an uninstallation info ends
            // here.
            throw new NotSupportedException("The requested operation in not supported!");
        }
        
        /// <summary>
        /// Cancels an ongoing operation.
        /// </summary>
        public void CancelCurrentOperation()
        {
            // Takes effect only when the engine next sends a non-dialog message; dialog messages
            // are still answered by the handler.
            this.isCancellationPending = true;
        }

        private MsiOperationResult Install(MsiInstallationInfo installationInfo)
        {
            // Checked only for installs; an uninstall is addressed by product code, so no file is
            // needed.
            if (!this.fileSystemOperator.FileExists(installationInfo.FilePath))
            {
                throw new ArgumentException(string.Format("The specified installation file doesn't exist ({0}).", installationInfo.FilePath));
            }

            string logFilePath = string.Empty;
            if (installationInfo.LoggingEnabled)
            {
                // For C:\setup\Product.msi the log becomes msi_log_<yyyy-MM-dd>_Product.log inside
                // the log directory.
                logFilePath = this.GetLogFilePath(Path.GetFileNameWithoutExtension(installationInfo.FilePath));
            }
            
            // Deferred so RunOperation can claim the flag, enable logging and start the listener
            // before the engine begins.
            Action installMsiAction = () => this.windowsInstallerOperator.InstallProduct(installationInfo.FilePath, installationInfo.Arguments);
            return this.RunOperation(installMsiAction, logFilePath);
        }

        private MsiOperationResult Uninstall(MsiUninstallationInfo uninstallationInfo)
        {
            string logFilePath = string.Empty;
            if (uninstallationInfo.LoggingEnabled)
            {
                // The bare product code text is the log suffix, so two uninstalls of one product
                // on the same day share a file name; EnableLog is called with forAppend false.
                logFilePath = this.GetLogFilePath(uninstallationInfo.ProductCode.ToString());
            }

            // Adds surrounding braces, so a code that prints as abc is passed as {abc}, while the
            // log name above uses it without braces.
            string productCode = string.Format("{{{0}}}", uninstallationInfo.ProductCode.ToString());
            Action uninstallMsiAction = () => this.windowsInstallerOperator.UninstallProduct(productCode, uninstallationInfo.Arguments);
            return this.RunOperation(uninstallMsiAction, logFilePath);
        }

        private MsiOperationResult RunOperation(Action operation, string logFilePath)
        {
            // Check and set happen together under the static lock, so two callers cannot both see
            // false and both start.
            lock (operationLock)
            {
                if (IsOperationInProgress)
                {
                    // Thrown before the try, so the finally below does not clear the flag held by
                    // the running operation.
                    throw new InvalidOperationException("Installation is already in progress!");
                }

                IsOperationInProgress = true;
            }

            try
            {
                if (!string.IsNullOrEmpty(logFilePath))
                {
                    // Verbose log, not appended to an existing file, flushed as it is written.
                    this.windowsInstallerOperator.EnableLog(
                        InstallLogModes.Verbose,
                        logFilePath,
                        forAppend: false,
                        autoFlush: true);
                }

                // Started before the action so every UI message of this run reaches
                // OnMsiMessageReceived; stopped in finally on every exit path.
                this.installerMessageListener.StartListening(this.messageReceivedHandler);
                // Reset here so a cancel requested before this run does not stop it.
                this.isCancellationPending = false;

                operation.Invoke();
                return new MsiOperationResult(MsiOperationResultType.Success, logFilePath);
            }
            catch (InstallCanceledException)
            {
                // Both known installer exception types become results carrying the log path; any
                // other exception propagates after finally clears the flag.
                return new MsiOperationResult(MsiOperationResultType.Canceled, logFilePath);
            }
            catch (InstallerException)
            {
                return new MsiOperationResult(MsiOperationResultType.FatalError, logFilePath);
            }
            finally
            {
                this.installerMessageListener.StopListening();
                // Cleared on every exit, including exceptions not caught above, so the next
                // operation can start.
                IsOperationInProgress = false;
            }
        }

        private string GetLogFilePath(string suffixName)
        {
            var logFileName = string.Format(
                "msi_log_{0}_{1}.log",
                DateTime.Now.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
                suffixName);

            if (!this.fileSystemOperator.DirectoryExists(this.logDirectory))
            {
                this.fileSystemOperator.CreateDirectory(this.logDirectory);
            }
            
            return Path.Combine(this.logDirectory, logFileName);
        }

        private void OnProgressChanged(object sender, ProgressChangedEventArgs args)
        {
            // swap out the sender
            var notifyEvent = this.ProgressChanged;
            // The delegate is copied to a local first, so an unsubscribe between the null check
            // and the call cannot leave a null handler.
            if (notifyEvent != null)
            {
                notifyEvent(this, args);
            }
        }

        private MessageResult OnMsiMessageReceived(
            InstallMessage messageType,
            string message,
            MessageButtons buttons,
            MessageIcon icon,
            MessageDefaultButton defaultButton)
        {
            // Action and progress messages feed the counter and then reach the cancel check; the
            // eight dialog kinds return the handler's answer directly; any other type only gets
            // the cancel check.
            switch (messageType)
            {
                case InstallMessage.ActionData:
                    this.progressCounter.OnActionDataReceived(message);
                    break;
                case InstallMessage.ActionStart:
                    this.progressCounter.OnActionStartReceived(message);
                    break;
                case InstallMessage.Progress:
                    this.progressCounter.OnProgressReceived(message);
                    break;
                case InstallMessage.Error:
                case InstallMessage.Warning:
                case InstallMessage.User:
                case InstallMessage.ShowDialog:
                case InstallMessage.ResolveSource:
                case InstallMessage.OutOfDiskSpace:
                case InstallMessage.FilesInUse:
                case InstallMessage.FatalExit:
                    return this.dialogHandler.ShowDialog(message, messageType, buttons);
            }

            if (this.isCancellationPending)
            {
                // Returned for the first non-dialog message after CancelCurrentOperation; this is
                // the only place the operator answers Cancel itself.
                return MessageResult.Cancel;
            }

            // OK lets the engine carry on.
            return MessageResult.OK;
        }
    }
}
