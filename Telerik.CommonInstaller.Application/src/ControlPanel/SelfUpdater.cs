/*
 * Checks whether a newer control panel build is available, downloads its installer package in the
 * background and hands it to msiexec. StartUpdateAsync runs StartDownload on a thread-pool thread,
 * which resolves the download address and starts a chunked download. The downloader then reports
 * back through OnDownloadEvent: progress raises DownloadProgressChanged, and completion writes the
 * package to disk, launches the installer and raises UpdateStarted. Failures and cancellation are
 * not raised to callers; OnFailed only reports them as metrics. The code does no thread
 * marshalling, so both public events fire on whatever thread the downloader calls back on.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Telerik.CommonInstaller.Application.DataModel;
using Telerik.CommonInstaller.Application.Helpers;
using Telerik.CommonInstaller.Application.Services;
using Telerik.CommonInstaller.DataAccess;
using Telerik.CommonInstaller.DataAccess.Exceptions;
using Telerik.CommonInstaller.DataAccess.Helpers;
using Telerik.CommonInstaller.DataModels;
using Telerik.CommonInstaller.DataModels.Interfaces;
using Telerik.CommonInstaller.Operations;
using Telerik.Installers.Downloader;

namespace Telerik.CommonInstaller.Application.ControlPanel
{
    public class SelfUpdater
    {
        private const string MsiExecFileName = "msiexec";
        private const string ControlPanelInstallerFileName = "Telerik.CommonInstaller.ControlPanel.msi";
        /// <summary>
        /// {0} receives DownloadFilePath and {1} receives the log path from GetLogFileName, so the
        /// package and its msiexec log sit in the same per-instance temp folder.
        /// </summary>
        private const string ControlPanelInstalationArgumentsFormatString = "/i \"{0}\" /limev \"{1}\" PROCESSTOWAIT=Telerik.CommonInstaller.ControlPanel STARTAFTERINSTALL=1";
        private const string ControlPanelLogFileNameFormatString = "TelerikControlPanelUpdate_{0}_log.txt";

        private readonly ProductVersionServiceWrapper productVersionService;
        private readonly string downloadFolder;

        /// <summary>
        /// Lazily filled from UtilityProductService; it stays null while that lookup returns null,
        /// so the lookup is retried on the next access.
        /// </summary>
        private ProductVersion controlPanelLatestVersion;
        /// <summary>
        /// Created anew by each InitiateDownloader call, so CancelDownload has an effect only once
        /// a download has begun.
        /// </summary>
        private CancellationTokenSource cancellationToken;

        public SelfUpdater()
            : this(ProductVersionServiceWrapper.Instance)
        {            
        }

        public SelfUpdater(ProductVersionServiceWrapper productVersionService)
        {
            this.productVersionService = productVersionService;
            // Computed once per instance, so every SelfUpdater writes to its own GUID-named
            // folder; the folder itself is created only when a download starts.
            this.downloadFolder = this.GetTempFolder();
        }

        public event EventHandler<DownloadProgressEventArgs> DownloadProgressChanged;

        public event EventHandler UpdateStarted;

        private ProductVersion ControlPanelLatestVersion
        {
            get
            {
                if (this.controlPanelLatestVersion == null)
                {
                    this.controlPanelLatestVersion = UtilityProductService.ControlPanelProduct;
                }

                return this.controlPanelLatestVersion;
            }
        }

        private string DownloadFilePath
        {
            get
            {
                return Path.Combine(this.downloadFolder, ControlPanelInstallerFileName);
            }
        }

        /// <summary>
        /// Compares the running application version with the latest published one, e.g. 1.2.0
        /// against 1.3.0 gives true, while equal or lower versions give false. It returns false
        /// when no product is known or its version string cannot be parsed.
        /// </summary>
        public bool CheckForUpdate()
        {
            Version applicationVersion = ApplicationVersionHelper.ApplicationVersion;
            if (this.ControlPanelLatestVersion == null)
            {
                return false;
            }

            Version versionToInstall;
            // An unparseable version is reported as a metric rather than thrown, so callers see a
            // plain "no update".
            if (!VersionHelper.TryParse(this.ControlPanelLatestVersion.Version, out versionToInstall))
            {
                var errorInfo = new Dictionary<string, object>()
                    { 
                        { "ParseVersionError", this.ControlPanelLatestVersion.Version }
                    };

                this.productVersionService.ReportMetricsAsync("ControlPanelUpdateError", errorInfo);
                return false;
            }

            if (applicationVersion < versionToInstall)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns immediately. An exception thrown anywhere in StartDownload, including address
        /// resolution or URI parsing, surfaces in the callback and is routed to OnFailed.
        /// </summary>
        public void StartUpdateAsync()
        {
            Action updateAction = delegate()
            {
                this.StartDownload();
            };

            AsyncCallback asyncCallback = delegate(IAsyncResult r)
            {
                try
                {
                    // EndInvoke rethrows any exception thrown by the delegate on the worker
                    // thread.
                    updateAction.EndInvoke(r);
                }
                catch (Exception ex)
                {
                    this.OnFailed(ex);
                }
            };

            updateAction.BeginInvoke(asyncCallback, null);
        }

        /// <summary>
        /// Does nothing before a download has started, because no cancellation source exists yet.
        /// </summary>
        public void CancelDownload()
        {
            if (this.cancellationToken != null)
            {
                this.cancellationToken.Cancel();
            }
        }

        /// <summary>
        /// Expects the first install package to come from a website download source; with any other
        /// source kind a cast yields null and the call throws.
        /// </summary>
        public DownloadOptionFile GetDownloadOptionFile()
        {
            IInstallPackage package = this.ControlPanelLatestVersion.InstallInfo.InstallPackages[0];
            var sourceInfo = package.SourceInfo as DownloadSourceInfo;
            var telerikSourceInfo = sourceInfo.Kind as TelerikWebsiteDownloadSourceKind;
            return telerikSourceInfo.File;
        }

        private void StartDownload()
        {
            // The folder is created here, just before use, not in the constructor.
            if (!Directory.Exists(this.downloadFolder))
            {
                Directory.CreateDirectory(this.downloadFolder);
            }

            DownloadOptionFile file = this.GetDownloadOptionFile();
            string fileLocation = this.productVersionService.GetFileLocation(file);
            this.InitiateDownloader(fileLocation);
        }

        /// <summary>
        /// Translates downloader events into this class's outcomes; event types not matched here
        /// are ignored.
        /// </summary>
        private void OnDownloadEvent(DownloadEvent downloadEvent)
        {
            var progressEvent = downloadEvent as DownloadProgressEvent;
            if (progressEvent != null)
            {
                // The cast to int drops any fractional part, so 42.9 percent is reported as 42.
                this.OnProgressChanged((int)progressEvent.Progress);
                return;
            }

            var finishEvent = downloadEvent as DownloadFinishedEvent;
            if (finishEvent != null)
            {
                this.OnCompleted(finishEvent.Context);
                return;
            }

            if (downloadEvent is DownloadCanceledEvent)
            {
                this.OnFailed(new OperationCanceledException("Update cancelled during download."));
                return;
            }

            var failedEvent = downloadEvent as DownloadFailedEvent;
            var md5MismatchEvent = downloadEvent as DownloadMD5HashMismatchEvent;
            // A hash mismatch is reported with the event's own message, while other failures wrap
            // all collected errors in an AggregateException.
            if (md5MismatchEvent != null)
            {
                this.OnFailed(new Exception(downloadEvent.Message));
                return;
            }

            if (failedEvent != null)
            {
                this.OnFailed(new AggregateException(failedEvent.Errors));
            }
        }

        private void OnProgressChanged(int downloadProgress)
        {
            if (this.DownloadProgressChanged != null)
            {
                this.DownloadProgressChanged(this, new DownloadProgressEventArgs(downloadProgress));
            }
        }

        private void OnCompleted(DownloadContext context)
        {
            // File.Create overwrites any earlier package at the same path. Both streams are
            // disposed before StartInstall runs, so the file is closed when msiexec opens it.
            using (var source = context.OpenDownloadedFile())
            using (var file = File.Create(this.DownloadFilePath))
            {
                StreamExtensions.CopyTo(source, file);
            }

            this.StartInstall();
        }

        /// <summary>
        /// Reports only the exception message as a metric; no event informs the caller that the
        /// update failed.
        /// </summary>
        private void OnFailed(Exception exception)
        {
            var errorInfo = new Dictionary<string, object>()
                {
                    { "Exception", exception.Message }
                };

            this.productVersionService.ReportMetricsAsync("ControlPanelUpdateError", errorInfo);
        }

        private void StartInstall()
        {
            var installer = new Process
            {
               StartInfo =
               {
                   FileName = MsiExecFileName,
                   Arguments = string.Format(ControlPanelInstalationArgumentsFormatString, this.DownloadFilePath, this.GetLogFileName())
               }
            };

            // The installer process is not awaited; UpdateStarted fires as soon as the process is
            // launched.
            installer.Start();
            this.OnUpdateStarted();
        }

        private void OnUpdateStarted()
        {
            if (this.UpdateStarted != null)
            {
                this.UpdateStarted(this, new EventArgs());
            }
        }

        private string GetLogFileName()
        {
            // The timestamp goes down to the second, so logs from separate runs get distinct
            // names.
            var logFileName = string.Format(ControlPanelLogFileNameFormatString, DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss"));
            return Path.Combine(this.downloadFolder, logFileName);
        }

        private string GetTempFolder()
        {
            var tempFolder = Path.GetTempPath();
            var uniqueId = Guid.NewGuid().ToString();

            return Path.Combine(tempFolder, uniqueId);
        }

        private IDictionary<string, object> GetPayload(DownloadOptionFile file, DownloadFailedEvent failed, string address)
        {
            // payload with artifact + exception
            IDictionary<string, object> payload = new Dictionary<string, object>()
                {
                   { "FileArtifact", PayloadFactory.GetFileArtifactPayload(file, address) },
                   { "Exception", MetricsHelper.GetInnerMostExceptionsMessages(failed.Errors) }
                };

            return payload;
        }

        private void InitiateDownloader(string downloadAddress)
        {
            // A malformed or relative address throws here and ends in OnFailed through the async
            // callback.
            var uri = new Uri(downloadAddress);

            var downloader = new ByteRangeDownloader("x-amz-meta-md5", null);
            // 1024 * 1024 * 6 = 6,291,456 bytes per requested range.
            long chunkSize = 1024 * 1024 * 6;
            this.cancellationToken = new CancellationTokenSource();

            DownloadContext ctx;
            downloader.Start(uri, chunkSize, this.OnDownloadEvent, out ctx, this.cancellationToken, null);
        }
    }
}
