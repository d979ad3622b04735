/*
 * Runs an MSI install, repair or uninstall, described by the start info's InstallationInfo,
 * through an MsiOperator on a background thread. OnStartWork subscribes to the operator's progress
 * events before starting StartInstall asynchronously. Each event is turned into a whole percentage
 * and reported. StartInstall unsubscribes once RunOperation returns, then maps the result:
 * Canceled cancels the operation, FatalError fails it with the log path, and anything else
 * completes it. Cancelling is forwarded to the operator only while an MSI operation is in
 * progress.
 */
using System;
using Telerik.CommonInstaller.Installation.DialogHandler;
using Telerik.CommonInstaller.Installation.Helpers;
using Telerik.CommonInstaller.Installation.Msi;
using Telerik.OperationFramework.Operation;
using Telerik.OperationFramework.ResourceOperation;
using ProgressChangedEventArgs = Telerik.CommonInstaller.Installation.Helpers.ProgressChangedEventArgs;

namespace Telerik.CommonInstaller.Operations.Installation.Msi
{
    /// <summary>
    /// This is an operation used to install MSI through the Windows Installer infrastructure.
    /// </summary>
    internal class MsiInstallationOperation : ResourceOperationBase
    {
        private const string FatalErrorDescription = "Fatal error occured during installation";
        private readonly MsiOperator msiInstaller;
        private readonly MsiInstallationOperationStartInfoBase startInfo;

        public MsiInstallationOperation(MsiInstallationOperationStartInfoBase startInfo)
            : base(ResourcePools.InstallationResourcePool)
        {
            this.startInfo = startInfo;
            msiInstaller = CreateMsiOperator(startInfo.DialogHandler);
            // The start is determinate at 0 because every later update is a percentage from
            // CalculatePercentage.
            InitialProgress = new DeterminateOperationProgress("Scheduled for installation...", 0);
        }

        protected override void OnCancelWork()
        {
            // IsOperationInProgress is static on MsiOperator, so the check is not tied to this
            // instance's operator.
            if (MsiOperator.IsOperationInProgress)
            {
                msiInstaller.CancelCurrentOperation();
            }
        }

        protected override void OnStartWork()
        {
            // The subscription happens before the work starts, so the first progress events from
            // RunOperation are not missed.
            msiInstaller.ProgressChanged += MsiInstaller_ProgressChanged;
            StartInstallAsync();
        }

        protected override void OnWorkScheduled()
        {
        }

        protected override void OnFinishWork()
        {
        }

        protected virtual void StartInstall()
        {
            // When this returns false, the operation is cancelled before RunOperation runs.
            var result = msiInstaller.EnsureWindowsInstallerNotRunning();
            if (!result)
            {
                OnCancelled();
                return;
            }

            var operationResult = msiInstaller.RunOperation(startInfo.InstallationInfo);
            // Unsubscribing after RunOperation returns stops further progress events for this
            // operation before its final state is reported.
            msiInstaller.ProgressChanged -= MsiInstaller_ProgressChanged;
            if (operationResult.ResultType == MsiOperationResultType.Canceled)
            {
                OnCancelled();
                return;
            }

            if (operationResult.ResultType == MsiOperationResultType.FatalError)
            {
                OnFailed(new ErrorDetails(FatalErrorDescription, null, operationResult.OperationLogPath));
                return;
            }

            // Any result type other than Canceled or FatalError is treated as success.
            OnCompleted();
        }

        protected virtual MsiOperator CreateMsiOperator(DialogHandlerBase dialogHandlerBase)
        {
            return new MsiOperator(dialogHandlerBase);
        }

        /// <summary>
        /// Clamps to the 0–100 range and truncates. If the total is at or below the completed
        /// amount (including a total of 0), the result is 100. If the completed amount is 0 or
        /// less, the result is 0. Otherwise it is the floor of the ratio: 1 of 3 gives 33, and 250
        /// of 1000 gives 25.
        /// </summary>
        private static int CalculatePercentage(ProgressChangedEventArgs e)
        {
            if (e.TotalProgress <= e.CompletedProgress)
            {
                return 100;
            }

            if (e.CompletedProgress <= 0)
            {
                return 0;
            }

            return (int)(100.0 * (e.CompletedProgress / (double)e.TotalProgress));
        }

        private void StartInstallAsync()
        {
            Action action = StartInstall;

            // EndInvoke rethrows any exception that escaped StartInstall on the worker thread, and
            // it is reported as a failure.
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

        /// <summary>
        /// The operator's text is forwarded unchanged with the computed percentage, so the UI shows
        /// both the step and how far along it is.
        /// </summary>
        private void MsiInstaller_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            var percentage = CalculatePercentage(e);
            var operationProgress = new DeterminateOperationProgress(e.ProgressText, percentage);
            OnProgressChanged(operationProgress);
        }
    }
}
