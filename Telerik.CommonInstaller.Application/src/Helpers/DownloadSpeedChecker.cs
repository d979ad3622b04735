/*
 * Measures download speed by fetching a test file into a new temporary file with a speed-metering
 * web client. When the client reports completion, the average speed is stored in a property, a
 * finished flag is set, and DownloadSpeedCheckReady is raised. A separate delegate cancels the
 * client thirty seconds after the download starts.
 */
using System;
using System.IO;
using System.Threading;
using Telerik.CommonInstaller.Operations.Download;

namespace Telerik.CommonInstaller.Application.Helpers
{
    public class DownloadSpeedChecker
    {        
        private const string RackspaceDownloadSpeedTestFile = "http://downloads.example/download/downloadSpeedTest.bin";
        private const string AmazonDownloadSpeedTestFile = "";
        /// <summary>
        /// 30000 ms is 30 seconds; CancelAsync is called after this wait whether or not the
        /// download has already finished.
        /// </summary>
        private const int DownloadTimeoutMs = 30000;

        private readonly DownloadSpeedMeterWebClient webClient;

        public DownloadSpeedChecker()
        {
            this.webClient = new DownloadSpeedMeterWebClient();
            this.webClient.DownloadFileCompleted += this.DownloadFileCompleted;
        }

        public event EventHandler<DownloadSpeedCheckReadyEventArgs> DownloadSpeedCheckReady;
        
        public double AverageDownloadSpeed
        {
            get;
            private set;
        }

        public bool DownloadSpeedCheckFinished
        {
            get;
            private set;
        }

        public void CheckDownloadSpeedAsync()
        {
            // Path.GetTempFileName creates a zero-byte file with a unique name, which the download
            // then fills.
            var tempFile = Path.GetTempFileName();

            webClient.DownloadFileAsync(new Uri(RackspaceDownloadSpeedTestFile), tempFile);

            Action cancelAsyncAction = () =>
                {
                    Thread.Sleep(DownloadTimeoutMs);
                    webClient.CancelAsync();
                };

            // BeginInvoke runs the delegate on a thread-pool thread, so the 30-second sleep does
            // not block the caller.
            cancelAsyncAction.BeginInvoke(null, null);
        }

        private void DownloadFileCompleted(object sender, DownloadCompletedEventArgs e)
        {
            // The property and the flag are set before the event fires, so handlers already see
            // the updated values.
            AverageDownloadSpeed = e.AverageDownloadSpeed;
            DownloadSpeedCheckFinished = true;

            if (DownloadSpeedCheckReady != null)
            {
                DownloadSpeedCheckReady(this, new DownloadSpeedCheckReadyEventArgs(e.AverageDownloadSpeed));            
            }
        }
    }
    
    public class DownloadSpeedCheckReadyEventArgs : EventArgs
    {
        public DownloadSpeedCheckReadyEventArgs(double downloadSpeed)
        {
            this.DownloadSpeed = downloadSpeed;
        }

        public double DownloadSpeed
        {
            get;
            set;
        }
    }
}
