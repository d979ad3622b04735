/*
 * Runs an executable installer as a schedulable operation. OnStartWork hands StartInstall to a
 * background thread through a delegate BeginInvoke, so the caller is not blocked. StartInstall
 * optionally checks that Windows Installer is not busy, runs ExeInstaller.Install with the start
 * info's path, arguments and log locations, and passes the result to HandleInstallResult.
 * HandleInstallResult reports the operation as completed, completed after a restart dialog, or
 * failed. Exceptions are reported as failures at two levels: inside StartInstall with the
 * start-info details, and in the async callback without them.
 */
using System;
using Telerik.CommonInstaller.Installation.DialogHandler;
using Telerik.CommonInstaller.Installation.Exe;
using Telerik.CommonInstaller.Installation.Helpers;
using Telerik.OperationFramework.Operation;
using Telerik.OperationFramework.ResourceOperation;

namespace Telerik.CommonInstaller.Operations.Installation.Exe
{
    internal class ExeInstallationOperation : ResourceOperationBase
    {
        /// <summary>
        /// Shared by both failure branches of HandleInstallResult. Exit-code details are added
        /// separately.
        /// </summary>
        private static readonly string FatalErrorDescription = "Fatal error occured during installation";
        /// <summary>
        /// The {0} placeholder receives the operation title, so the user can tell which
        /// prerequisite asked for the restart.
        /// </summary>
        private static readonly string RestartRequiredFormatString =
            "A product prerequisite requires restart. Please, restart your machine and run the installation again.\r\n" +
            "Prerequisite details: ({0})";

        private readonly ExeInstaller exeInstaller;
        private readonly ExeInstallationOperationStartInfo startInfo;

        public ExeInstallationOperation(ExeInstallationOperationStartInfo startInfo)
            : base(ResourcePools.InstallationResourcePool)
        {
            this.startInfo = startInfo;
            // CreateExeInstaller is virtual and is called here, before a subclass constructor body
            // runs. An override must not depend on fields that the subclass sets in its own
            // constructor.
            exeInstaller = CreateExeInstaller(startInfo.DialogHandler);
            InitialProgress = new OperationProgress("Scheduled for installation...");
        }

        /// <summary>
        /// This is an overridable factory, so a subclass can supply a different ExeInstaller built
        /// around the same dialog handler.
        /// </summary>
        protected virtual ExeInstaller CreateExeInstaller(DialogHandlerBase dialogHandler)
        {
            return new ExeInstaller(dialogHandler);
        }

        protected override void OnWorkScheduled()
        {
        }

        /// <summary>
        /// The install is only started here and keeps running on another thread. This progress
        /// message is raised right away, without waiting for the install to finish.
        /// </summary>
        protected override void OnStartWork()
        {
            OnStartInstallAsync();
            OnProgressChanged(new OperationProgress("Installing.. Please wait.."));
        }

        protected override void OnFinishWork()
        {
        }

        /// <summary>
        /// Cancelling only posts a message. The executable keeps running, and the operation still
        /// ends through HandleInstallResult or a failure.
        /// </summary>
        protected override void OnCancelWork()
        {
            OnProgressChanged(new OperationProgress("Operation doesn't support cancel. Please wait the operation to finish.."));
        }

        protected virtual void StartInstall()
        {
            try
            {
                // When the installer cannot run alongside others, it waits for or checks an idle
                // Windows Installer. A false result cancels the operation before anything is
                // launched.
                if (!startInfo.SupportsParallelInstallation)
                {
                    var result = exeInstaller.EnsureWindowsInstallerNotRunning();
                    if (!result)
                    {
                        OnCancelled();
                        return;
                    }
                }

                var exeInstallerResult = exeInstaller.Install(startInfo.FilePath, startInfo.Arguments, startInfo.LogFileLocations);
                HandleInstallResult(exeInstallerResult);
            }
            catch (Exception ex)
            {
                // The start info's ToString gives the title, process and arguments, so the error
                // shows which installer threw.
                OnFailed(new ErrorDetails(ex, startInfo.ToString()));
            }
        }

        /// <summary>
        /// Maps the installer's outcome to one final state. Success and RestartRequired both
        /// complete at 100 percent. Every other result type counts as a failure at 0 percent.
        /// </summary>
        private void HandleInstallResult(ExeInstallerResult result)
        {
            if (result.Type == ExeInstallerResult.ResultType.Success)
            {
                OnProgressChanged(new DeterminateOperationProgress("Installation finished.", 100));
                OnCompleted();
                return;
            }

            if (result.Type == ExeInstallerResult.ResultType.RestartRequired)
            {
                OnProgressChanged(new DeterminateOperationProgress("Installation finished.", 100));

                // A restart request is shown through the start info's handler with only an OK
                // button, and then the operation still completes. For a title "Runtime", the
                // message ends with "Prerequisite details: (Runtime)".
                startInfo.DialogHandler.OnDialogRequest(
                    string.Format(RestartRequiredFormatString, startInfo.OperationTitle),
                    DialogType.RestartRequired,
                    InstallerMessageButtons.OK);

                OnCompleted();
                return;
            }

            // failed
            OnProgressChanged(new DeterminateOperationProgress("Installation failed.", 0));

            // The installer's log path is attached only when it is non-empty. Otherwise the
            // failure carries just the description and the exit code.
            if (!string.IsNullOrEmpty(result.OperationLogPath))
            {
                OnFailed(new ErrorDetails(
                    FatalErrorDescription,
                    startInfo + Environment.NewLine + "Exit code: " + result.ExitCode,
                    result.OperationLogPath));
                return;
            }

            OnFailed(new ErrorDetails(FatalErrorDescription, startInfo + Environment.NewLine + "Exit code: " + result.ExitCode));
        }

        /// <summary>
        /// BeginInvoke runs StartInstall on a thread-pool thread. EndInvoke in the callback
        /// rethrows anything that escaped StartInstall, and that is reported as a failure without
        /// start-info details.
        /// </summary>
        private void OnStartInstallAsync()
        {
            Action action = StartInstall;
            AsyncCallback completedCallbaks = result =>
                                                  {
                                                      try
                                                      {
                                                          action.EndInvoke(result);
                                                      }
                                                      catch (Exception ex)
                                                      {
                                                          OnFailed(new ErrorDetails(ex));
                                                      }
                                                  };
            action.BeginInvoke(completedCallbaks, null);
        }
    }
}
