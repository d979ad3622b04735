/*
 * Drives an installation progress page. After navigation it starts the product actions on a
 * background thread and mirrors ProgressTracker changes into bindable properties through the UI
 * dispatcher. It also shows dialogs the InstallationService requests and handles cancel, window
 * shutdown and the end of installation. Initialize, which Unity calls as an injection method, must
 * run before OnNavigated, because it supplies the dispatcher, dialog service and shutdown handler
 * and attaches all handlers. navigationSyncLock, navigationPending and installationFinishedHandled
 * make the finish handling run once, and only after the start step has left the lock. On finish
 * the session ends as Failed, Canceled or Success, handlers are detached and the page moves to
 * nextStep.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows.Input;
using System.Windows.Threading;
using Unity;
using Telerik.CommonInstaller.Application.Actions;
using Telerik.CommonInstaller.Application.Helpers;
using Telerik.CommonInstaller.Application.ProgressTracking;
using Telerik.CommonInstaller.Application.Services;
using Telerik.CommonInstaller.InstallerUIBase.Banners;
using Telerik.CommonInstaller.InstallerUIBase.Dialogs.Interfaces;
using Telerik.CommonInstaller.InstallerUIBase.Helpers;
using Telerik.CommonInstaller.InstallerUIBase.InterferingProcesses;
using Telerik.CommonInstaller.InstallerUIBase.Navigation;

namespace Telerik.CommonInstaller.InstallerUIBase.ViewModels
{
    public abstract class InstallationProgressPageViewModelBase : NavigationPageViewModel
    {
        /// <summary>
        /// Taken by both the start step in OnNavigated and OnInstallationFinished. A finish event
        /// that arrives while actions are starting blocks here until the start step has cleared
        /// navigationPending.
        /// </summary>
        private readonly object navigationSyncLock = new object();

        private readonly NavigationEventArgsBase nextStep;
        private readonly InstallationService installationService;
        private readonly DelegateCommand cancelCommand;
        private readonly BannerIterationInfo bannerInfo;
        /// <summary>
        /// Starts true, so OnInstallationFinished ignores any finish that comes before the start
        /// step has run. That step clears the flag and then checks InstallationComplete again, so
        /// an early finish is still handled.
        /// </summary>
        private volatile bool navigationPending = true;
        /// <summary>
        /// Set under navigationSyncLock by the first OnInstallationFinished call that handles the
        /// finish, so the finish is handled only once.
        /// </summary>
        private bool installationFinishedHandled;
        private ShutdownHandler shutdownHandler;
        /// <summary>
        /// Written on the cancellation worker thread and read by the shutdown handler. While it is
        /// true, closing is refused without showing the cancel dialog again.
        /// </summary>
        private bool cancellationInProgress;

        /// <summary>
        /// Passed to StartActions; their product codes are also what interfering-process detection
        /// checks.
        /// </summary>
        private IList<InstallActionBase> productActions;

        private double downloadProgress;
        private double chunkyDownloadProgress;
        private double downloadedMegabytes;
        private double totalMegabytesToDownload;
        private double totalInstallProgress;
        private double currentInstallProgress;
        private string downloadProgressMessage;
        private string totalInstallProgressMessage;
        private string currentInstallProgressMessage;
        private double pendingInstallProgress;
        private int completedInstallOperationsCount;
        private int totalInstallOperationsCount;
        private bool currentInstallProgressDeterminate;

        /// <summary>
        /// Only stores dependencies. Cancel relies on DialogService and the update methods rely on
        /// MainDispatcher, and both are set only by Initialize.
        /// </summary>
        public InstallationProgressPageViewModelBase(IList<InstallActionBase> productActions, InstallationService installationService, BannerIterationInfo bannerInfo, 
                                                        NavigationEventArgsBase nextStep, bool showDownloadProgress)
        {
            this.nextStep = nextStep;
            this.installationService = installationService;

            ProgressTracker = installationService.ProgressTracker;
            ShouldShowDownloadProgress = showDownloadProgress;
            this.bannerInfo = bannerInfo;
            // The command parameter is ignored; every execution goes through the virtual Cancel.
            cancelCommand = new DelegateCommand(x => Cancel());
            this.productActions = productActions;
        }

        /// <summary>
        /// Stays null until StartBannerIteration runs, and OnInstallationFinished calls Stop on it.
        /// So StartBannerIteration has to run before the finish is handled.
        /// </summary>
        public BannerIterator BannerIterator { get; private set; }

        public ICommand CancelCommand
        {
            get { return cancelCommand; }
        }

        protected IInstallerDialogService DialogService { get; private set; }
        protected Dispatcher MainDispatcher { get; private set; }
        protected ProgressTracker ProgressTracker { get; private set; }

        public string TotalInstallProgressMessage
        {
            get
            {
                return totalInstallProgressMessage;
            }

            set
            {
                // This setter and the other guarded ones here return early on an unchanged value,
                // so repeated tracker events with the same value raise no PropertyChanged.
                if (totalInstallProgressMessage == value)
                {
                    return;
                }

                totalInstallProgressMessage = value;
                RaisePropertyChanged("TotalInstallProgressMessage");
            }
        }

        public string CurrentInstallProgressMessage
        {
            get
            {
                return currentInstallProgressMessage;
            }

            set
            {
                if (currentInstallProgressMessage == value)
                {
                    return;
                }

                currentInstallProgressMessage = value;
                RaisePropertyChanged("CurrentInstallProgressMessage");
            }
        }

        public string DownloadProgressMessage
        {
            get
            {
                return downloadProgressMessage;
            }

            set
            {
                if (downloadProgressMessage == value)
                {
                    return;
                }

                downloadProgressMessage = value;
                RaisePropertyChanged("DownloadProgressMessage");
            }
        }

        public virtual double DownloadProgress
        {
            get
            {
                return downloadProgress;
            }

            set
            {
                if (downloadProgress == value)
                {
                    return;
                }

                downloadProgress = value;
                RaisePropertyChanged("DownloadProgress");
            }
        }

        public double ChunkyDownloadProgress
        {
            get
            {
                return chunkyDownloadProgress;
            }
            set
            {
                if (chunkyDownloadProgress == value)
                {
                    return;
                }

                chunkyDownloadProgress = value;
                RaisePropertyChanged("ChunkyDownloadProgress");
            }
        }

        public double DownloadedMegabytes
        {
            get
            {
                return downloadedMegabytes;
            }

            // Unlike most setters here, this one and TotalMegabytesToDownload raise
            // PropertyChanged on every assignment, even when the value is unchanged.
            set
            {
                downloadedMegabytes = value;
                RaisePropertyChanged("DownloadedMegabytes");
            }
        }

        public double TotalMegabytesToDownload
        {
            get
            {
                return totalMegabytesToDownload;
            }

            set
            {
                totalMegabytesToDownload = value;
                RaisePropertyChanged("TotalMegabytesToDownload");
            }
        }

        public bool ShouldShowDownloadProgress { get; protected set; }

        public double TotalInstallProgress
        {
            get
            {
                return totalInstallProgress;
            }
            set
            {
                if (totalInstallProgress == value)
                {
                    return;
                }

                totalInstallProgress = value;
                RaisePropertyChanged("TotalInstallProgress");
            }
        }

        public int CompletedInstallOperationsCount
        {
            get
            {
                return completedInstallOperationsCount;
            }
            set
            {
                if (completedInstallOperationsCount == value)
                {
                    return;
                }

                completedInstallOperationsCount = value;
                RaisePropertyChanged("CompletedInstallOperationsCount");
            }
        }

        public int TotalInstallOperationsCount
        {
            get
            {
                return totalInstallOperationsCount;
            }
            set
            {
                if (totalInstallOperationsCount == value)
                {
                    return;
                }

                totalInstallOperationsCount = value;
                RaisePropertyChanged("TotalInstallOperationsCount");
            }
        }

        public double CurrentInstallProgress
        {
            get
            {
                return currentInstallProgress;
            }
            set
            {
                if (currentInstallProgress == value)
                {
                    return;
                }

                currentInstallProgress = value;
                RaisePropertyChanged("CurrentInstallProgress");
            }
        }

        public double PendingInstallProgress
        {
            get
            {
                return pendingInstallProgress;
            }
            set
            {
                if (pendingInstallProgress == value)
                {
                    return;
                }

                pendingInstallProgress = value;
                RaisePropertyChanged("PendingInstallProgress");
            }
        }

        public bool CurrentInstallProgressDeterminate
        {
            get
            {
                return currentInstallProgressDeterminate;
            }

            set
            {
                if (currentInstallProgressDeterminate == value)
                {
                    return;
                }

                currentInstallProgressDeterminate = value;
                RaisePropertyChanged("CurrentInstallProgressDeterminate");
            }
        }

        /// <summary>
        /// Null until OnInstallationFinished assigns it. CheckForFailedActions and
        /// CheckForCanceledActions throw InvalidOperationException while it is null.
        /// </summary>
        public virtual InstallationSummary InstallationSummary { get; private set; }

        /// <summary>
        /// Unity calls this after construction. Handlers are attached first and the tracker's
        /// current values are then pulled once, so progress made before the page existed is shown,
        /// and an update landing between the two steps is still applied.
        /// </summary>
        [InjectionMethod]
        public void Initialize(ShutdownHandler shutdownHandler, IInstallerDialogService dialogService, Dispatcher mainDispatcher)
        {
            this.shutdownHandler = shutdownHandler;
            MainDispatcher = mainDispatcher;
            DialogService = dialogService;

            Subscribe();

            UpdateProgress();
        }

        public void StartBannerIteration()
        {
            // Start runs on a thread-pool thread through delegate BeginInvoke. The iterator gets
            // MainDispatcher so it can work with the UI thread.
            BannerIterator = new BannerIterator(bannerInfo.BannerImageSources, bannerInfo.IterationInterval, MainDispatcher);
            Action bannerIteratorStart = () => BannerIterator.Start();

            bannerIteratorStart.BeginInvoke(
                result =>
                    {
                        try
                        {
                            // EndInvoke rethrows any exception Start threw. On failure, all
                            // installation actions are canceled and the exception is thrown again
                            // inside a delegate run on the UI dispatcher.
                            bannerIteratorStart.EndInvoke(result);
                        }
                        catch (Exception ex)
                        {
                            installationService.CancelAllActions();
                            MainDispatcher.Invoke(new Action(() => { throw ex; }));
                        }
                    },
                null);
        }

        public override void OnNavigated()
        {
            base.OnNavigated();

            // The whole start step runs off the UI thread. Its completion callback calls EndInvoke
            // through the dispatcher, so an exception from the step is rethrown on the UI thread.
            Action startActions = () =>
                                      {
                                          lock (navigationSyncLock)
                                          {
                                              // If the user picks Cancel in the
                                              // interfering-process dialog, StartActions is
                                              // skipped, but navigationPending is still cleared
                                              // below.
                                              if (CheckForInterferingProcesses())
                                              {
                                                  installationService.StartActions(productActions);
                                              }

                                              navigationPending = false;

                                              // Covers a finish that happened while
                                              // navigationPending was still true, which
                                              // OnInstallationFinished ignored. It runs on another
                                              // thread, so it waits for this lock to be released;
                                              // if the finished event also fires,
                                              // installationFinishedHandled lets only one of them
                                              // through.
                                              if (installationService.InstallationComplete)
                                              {
                                                  Action invokeInstallationFinished = () =>
                                                                                       OnInstallationFinished(
                                                                                           installationService.InstallationSummary);
                                                  invokeInstallationFinished.BeginInvoke(null, null);
                                              }
                                          }
                                      };

            startActions.BeginInvoke(
                result => { MainDispatcher.Invoke(new Action(() => startActions.EndInvoke(result))); },
                null);
        }

        /// <summary>
        /// Detaches every handler so this page stops reacting to tracker, service and shutdown
        /// events once it leaves.
        /// </summary>
        protected virtual void OnNavigating()
        {
            Unsubscribe();
        }

        /// <summary>
        /// The dialog is shown directly, not through the dispatcher. On Cancel the session ends as
        /// Canceled and background cancellation starts; on Minimize a minimize is requested; any
        /// other answer, such as Retry, leaves installation running.
        /// </summary>
        protected virtual void Cancel()
        {
            var dialogResult = DialogService.ShowDialog(null, null, null, RequestedDialogType.RetryCancelMinimize);

            if (dialogResult == DialogOption.Cancel)
            {
                OnCancel();
                CancelInstallationsAsync();
            }
            else if (dialogResult == DialogOption.Minimize)
            {
                RequestMinimize();
            }
        }

        /// <summary>
        /// Returns at once. cancellationInProgress stays true until CancelAllActions returns, and stays
        /// true if it throws.
        /// </summary>
        protected void CancelInstallationsAsync()
        {
            Action cancelAllActions = () =>
                                          {
                                              cancellationInProgress = true;
                                              installationService.CancelAllActions();
                                          };

            cancelAllActions.BeginInvoke(
                result =>
                    {
                        try
                        {
                            cancelAllActions.EndInvoke(result);
                            cancellationInProgress = false;
                        }
                        catch (Exception ex)
                        {
                            // A failure from CancelAllActions is thrown again inside a delegate on
                            // the UI dispatcher. cancellationInProgress stays true in that case.
                            MainDispatcher.Invoke(new Action(() => { throw ex; }));
                        }
                    },
                null);
        }

        /// <summary>
        /// True when any action summary finished as Failed. OnInstallationFinished checks this
        /// before canceled actions, so a run with one failed and one canceled action ends as
        /// Failed.
        /// </summary>
        protected bool CheckForFailedActions()
        {
            if (InstallationSummary == null)
            {
                throw new InvalidOperationException();
            }

            return InstallationSummary.ActionSummaries.Any(s => s.FinishState == FinishState.Failed);
        }

        protected virtual void UpdateCurrentInstallProgress()
        {
            // These update methods marshal each tracker value with a synchronous
            // Dispatcher.Invoke, so the thread raising the tracker event waits until the UI thread
            // has set the property.
            MainDispatcher.Invoke(new Action(() => CurrentInstallProgress = ProgressTracker.CurrentInstallationProgress));
        }

        protected virtual void UpdateTotalInstallationProgress()
        {
            // Three separate Invoke calls, so bindings can briefly see the new total progress next
            // to the old operation counts.
            MainDispatcher.Invoke(new Action(() => TotalInstallProgress = ProgressTracker.InstallationProgress));
            MainDispatcher.Invoke(new Action(() => TotalInstallOperationsCount = ProgressTracker.TotalInstallOperationsCount));
            MainDispatcher.Invoke(new Action(() => CompletedInstallOperationsCount = ProgressTracker.CompletedInstallOperationsCount));
        }

        protected virtual void UpdateCurrentInstallationProgressMessage()
        {
            MainDispatcher.Invoke(new Action(() => CurrentInstallProgressMessage = ProgressTracker.CurrentInstallationProgressMessage));
        }

        /// <summary>
        /// The summary is not used here; the page always moves to the step given at construction
        /// unless a derived page overrides this.
        /// </summary>
        protected virtual void NavigateToNextStep(InstallationSummary installationSummary)
        {
            Navigate(nextStep);
        }

        protected virtual void EndSession(SessionEndReasonType endReason)
        {
            SessionService.Instance.EndSession(endReason, true);
        }

        /// <summary>
        /// Called after a Cancel answer in the cancel dialog, the interfering-process dialog or a
        /// service dialog, and for any service Error dialog. It only ends the session; where
        /// actions are running, callers stop them separately with CancelInstallationsAsync.
        /// </summary>
        protected virtual void OnCancel()
        {
            EndSession(SessionEndReasonType.Canceled);
        }

        /// <summary>
        /// Runs on the start step's worker thread inside navigationSyncLock, and shows its dialog
        /// through the dispatcher. Returns true when nothing interferes, when Retry finds
        /// everything closed, or on Ignore; returns false only on Cancel. Example: two applications
        /// are running, the user closes one and picks Retry; the list is queried again, still holds
        /// one, and the dialog reappears naming only that one.
        /// </summary>
        private bool CheckForInterferingProcesses()
        {
            var detector = new InterferingProcessesDetector();
            var productsCodes = productActions.Select(pa => pa.Product.Code);
            var runningApplications = detector.GetRunningInterferingApplications(productsCodes);

            if (runningApplications.Count() > 0)
            {
                do
                {
                    var option = DialogOption.OK;
                    var options = new[]
                                      {
                                          DialogOption.Retry,
                                          DialogOption.Ignore,
                                          DialogOption.Cancel
                                      };
                    var message = GetCloseRunningInterferingApplicationsMessage(runningApplications);

                    // Invoke is synchronous, so option holds the user's answer before the checks
                    // below.
                    MainDispatcher.Invoke(new Action(() => option = DialogService.ShowDialog("Running Applications", message, options)));

                    if (option == DialogOption.Cancel)
                    {
                        OnCancel();
                        return false;
                    }

                    if (option == DialogOption.Ignore)
                    {
                        break;
                    }

                    // Reached only on Retry, or on any other answer that is neither Cancel nor
                    // Ignore; the running list is queried again for the loop condition.
                    runningApplications = detector.GetRunningInterferingApplications(productsCodes);
                } while (runningApplications.Count() > 0);
            }

            return true;
        }

        /// <summary>
        /// Returns the fixed header line followed by one indented "- name" line per application,
        /// each ending in a newline.
        /// </summary>
        private string GetCloseRunningInterferingApplicationsMessage(IEnumerable<string> runningApplications)
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("The installer has detected that the following applications are running and may interfere with the installation. Please close theese applications before proceeding:");

            foreach (string runningApplication in runningApplications)
            {
                sb.AppendLine(string.Format("    - {0}", runningApplication));
            }

            return sb.ToString();
        }

        /// <summary>
        /// True when any action summary finished as Cancelled. It is consulted only after no action
        /// failed.
        /// </summary>
        private bool CheckForCanceledActions()
        {
            if (InstallationSummary == null)
            {
                throw new InvalidOperationException();
            }

            return InstallationSummary.ActionSummaries.Any(s => s.FinishState == FinishState.Cancelled);
        }

        private void InstallationService_DialogRequested(object sender, DialogRequestedEventArgs e)
        {
            // The dialog runs synchronously on the UI thread, so e.DialogResult is set before this
            // handler returns to the service. Because && binds tighter than ||, a Cancel answer to
            // a RetryCancel dialog, or any Error dialog whatever the answer, ends the session and
            // cancels all actions.
            MainDispatcher.Invoke(new Action(() =>
                                                 {
                                                     e.DialogResult = DialogService.ShowDialog(e.Title, e.Message, e.DialogOptions, e.DialogType);

                                                     if (e.DialogType == RequestedDialogType.RetryCancel && e.DialogResult == DialogOption.Cancel
                                                         || e.DialogType == RequestedDialogType.Error)
                                                     {
                                                         OnCancel();
                                                         CancelInstallationsAsync();
                                                     }
                                                 }));
        }

        /// <summary>
        /// Unsubscribe removes exactly these handlers. Each handler runs on the thread that raises
        /// the event and marshals its work to the UI itself.
        /// </summary>
        private void Subscribe()
        {
            shutdownHandler.ShutdownStarted += ShutdownHandlerShutdownStarted;
            installationService.Cancelling += DisableCancelCommand;
            installationService.InstallationFinished += InstallationService_InstallationFinished;
            installationService.DialogRequested += InstallationService_DialogRequested;
            
            ProgressTracker.DownloadProgressChanged += ProgressTracker_DownloadProgressChanged;
            ProgressTracker.ChunkyDownloadProgressChanged += ProgressTracker_ChunkyDownloadProgressChanged;
            ProgressTracker.InstallationProgressChanged += ProgressTracker_InstallationProgressChanged;
            ProgressTracker.CurrentInstallationProgressChanged += ProgressTracker_CurrentInstallationProgressChanged;
            ProgressTracker.PendingInstallationProgressChanged += ProgressTracker_PendingInstallationProgressChanged;
            ProgressTracker.DownloadProgressMessageChanged += ProgressTracker_DownloadProgressMessageChanged;
            ProgressTracker.InstallationProgressMessageChanged += ProgressTracker_InstallationProgressMessageChanged;
            ProgressTracker.CurrentInstallationProgressMessageChanged += ProgressTracker_CurrentInstallationProgressMessageChanged;
            ProgressTracker.CurrentInstallationProgressDeterminateChanged += ProgressTracker_CurrentInstallationProgressDeterminedChanged;
        }

        private void Unsubscribe()
        {
            shutdownHandler.ShutdownStarted -= ShutdownHandlerShutdownStarted;
            installationService.Cancelling -= DisableCancelCommand;
            installationService.InstallationFinished -= InstallationService_InstallationFinished;
            installationService.DialogRequested -= InstallationService_DialogRequested;
            
            ProgressTracker.DownloadProgressChanged -= ProgressTracker_DownloadProgressChanged;
            ProgressTracker.ChunkyDownloadProgressChanged -= ProgressTracker_ChunkyDownloadProgressChanged;
            ProgressTracker.InstallationProgressChanged -= ProgressTracker_InstallationProgressChanged;
            ProgressTracker.CurrentInstallationProgressChanged -= ProgressTracker_CurrentInstallationProgressChanged;
            ProgressTracker.PendingInstallationProgressChanged -= ProgressTracker_PendingInstallationProgressChanged;
            ProgressTracker.DownloadProgressMessageChanged -= ProgressTracker_DownloadProgressMessageChanged;
            ProgressTracker.InstallationProgressMessageChanged -= ProgressTracker_InstallationProgressMessageChanged;
            ProgressTracker.CurrentInstallationProgressMessageChanged -= ProgressTracker_CurrentInstallationProgressMessageChanged;
            ProgressTracker.CurrentInstallationProgressDeterminateChanged -= ProgressTracker_CurrentInstallationProgressDeterminedChanged;
        }

        /// <summary>
        /// Once InstallationComplete is true, closing goes ahead. Otherwise closing is always
        /// refused: directly if cancellation is already running, or after the cancel dialog. So
        /// even after choosing Cancel the window stays open while the actions are stopped.
        /// </summary>
        private void ShutdownHandlerShutdownStarted(object sender, CancelEventArgs e)
        {
            if (installationService.InstallationComplete)
            {
                return;
            }

            if (cancellationInProgress)
            {
                e.Cancel = true;
                return;
            }

            Cancel();
            e.Cancel = true;
        }

        /// <summary>
        /// Pulls the tracker's values once. ChunkyDownloadProgress is not part of this pull and is
        /// set only by its change event.
        /// </summary>
        private void UpdateProgress()
        {
            UpdateDownloadProgress();
            UpdateTotalInstallationProgress();
            UpdateCurrentInstallProgress();
            UpdatePendingInstallationProgress();
            UpdateDownloadProgressMessage();
            UpdateInstallationProgressMessage();
            UpdateCurrentInstallationProgressMessage();
            UpdateCurrentInstallationProgressDeterminate();
        }

        private void UpdateDownloadProgress()
        {
            // A single download progress event refreshes the percentage and both megabyte figures.
            MainDispatcher.Invoke(new Action(() => DownloadProgress = ProgressTracker.DownloadProgress));
            MainDispatcher.Invoke(new Action(() => DownloadedMegabytes = ProgressTracker.DownloadedMegabytes));
            MainDispatcher.Invoke(new Action(() => TotalMegabytesToDownload = ProgressTracker.TotalMegabytesToDownload));
        }

        private void UpdateChunkyDownloadProgress()
        {
            MainDispatcher.Invoke(new Action(() => ChunkyDownloadProgress = ProgressTracker.ChunkyDownloadProgress));
        }

        private void UpdatePendingInstallationProgress()
        {
            MainDispatcher.Invoke(new Action(() => PendingInstallProgress = ProgressTracker.PendingInstallationProgress));
        }

        private void UpdateDownloadProgressMessage()
        {
            MainDispatcher.Invoke(new Action(() => DownloadProgressMessage = ProgressTracker.DownloadProgressMessage));
        }

        private void UpdateInstallationProgressMessage()
        {
            MainDispatcher.Invoke(new Action(() => TotalInstallProgressMessage = ProgressTracker.InstallationProgressMessage));
        }

        private void UpdateCurrentInstallationProgressDeterminate()
        {
            MainDispatcher.Invoke(new Action(() => CurrentInstallProgressDeterminate = ProgressTracker.CurrentInstallationProgressDeterminate));
        }

        private void ProgressTracker_DownloadProgressChanged(object sender, EventArgs e)
        {
            UpdateDownloadProgress();
        }

        private void ProgressTracker_ChunkyDownloadProgressChanged(object sender, EventArgs e)
        {
            UpdateChunkyDownloadProgress();
        }

        private void ProgressTracker_InstallationProgressChanged(object sender, EventArgs e)
        {
            UpdateTotalInstallationProgress();
        }

        private void ProgressTracker_CurrentInstallationProgressChanged(object sender, EventArgs e)
        {
            UpdateCurrentInstallProgress();
        }

        private void ProgressTracker_PendingInstallationProgressChanged(object sender, EventArgs e)
        {
            UpdatePendingInstallationProgress();
        }

        private void ProgressTracker_DownloadProgressMessageChanged(object sender, EventArgs e)
        {
            UpdateDownloadProgressMessage();
        }

        private void ProgressTracker_InstallationProgressMessageChanged(object sender, EventArgs e)
        {
            UpdateInstallationProgressMessage();
        }

        private void ProgressTracker_CurrentInstallationProgressMessageChanged(object sender, EventArgs e)
        {
            UpdateCurrentInstallationProgressMessage();
        }

        private void ProgressTracker_CurrentInstallationProgressDeterminedChanged(object sender, EventArgs e)
        {
            UpdateCurrentInstallationProgressDeterminate();
        }

        private void DisableCancelCommand(object sender, EventArgs args)
        {
            // Runs when the service starts cancelling and sets the command's CanExecute to false
            // on the UI thread.
            MainDispatcher.Invoke(new Action(() => cancelCommand.CanExecute = false));
        }

        private void InstallationService_InstallationFinished(object sender, EventArgs args)
        {
            // The finish is handled on a thread-pool thread, and EndInvoke is called through the
            // dispatcher, so an exception from OnInstallationFinished is rethrown on the UI
            // thread.
            Action invokeInstallationFinished = () => OnInstallationFinished(installationService.InstallationSummary);

            invokeInstallationFinished.BeginInvoke(
                result => { MainDispatcher.Invoke(new Action(() => invokeInstallationFinished.EndInvoke(result))); },
                null);
        }

        private void OnInstallationFinished(InstallationSummary installationSummary)
        {
            // Only the first call after navigationPending is cleared gets past this check. The
            // flag is set inside the lock, but ending the session and navigating happen outside
            // it.
            lock (navigationSyncLock)
            {
                if (navigationPending || installationFinishedHandled)
                {
                    return;
                }

                installationFinishedHandled = true;
            }

            // Requires StartBannerIteration to have run, otherwise BannerIterator is null here.
            BannerIterator.Stop();
            InstallationSummary = installationSummary;

            if (CheckForFailedActions())
            {
                EndSession(SessionEndReasonType.Failed);
            }
            else if (CheckForCanceledActions())
            {
                EndSession(SessionEndReasonType.Canceled);
            }
            else
            {
                EndSession(SessionEndReasonType.Success);
            }

            // Handlers are detached before navigating, so late tracker or service events no longer
            // update this page.
            OnNavigating();

            // Navigation runs on the UI thread, and this worker thread blocks until it returns.
            MainDispatcher.Invoke(new Action(() => NavigateToNextStep(installationSummary)));
        }
    }
}
