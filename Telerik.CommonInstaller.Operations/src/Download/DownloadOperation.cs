using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using Telerik.CommonInstaller.Operations.Helpers;
using Telerik.OperationFramework.Operation;
using Telerik.OperationFramework.ResourceOperation;

namespace Telerik.CommonInstaller.Operations.Download
{
    /// <summary>
    /// Downloads a file over HTTP on the download pool. It tries the mirrors in turn, skipping
    /// those that had a bad connection (unless all had), checks the file's SHA1, and after a failed
    /// round asks the start info's retry callback whether to go again.
    /// </summary>
    internal class DownloadOperation : ResourceOperationBase
    {
        private const int BufferSize = 64 * 1024;

        private readonly DownloadOperationStartInfo startInfo;
        private volatile bool cancelRequested;
        private int reportedPercentage = -1;

        public DownloadOperation(DownloadOperationStartInfo startInfo)
            : base(ResourcePools.DownloadResourcePool)
        {
            this.startInfo = startInfo;
            this.InitialProgress = new DownloadOperationProgress("Scheduled for download...", 0, 0, startInfo.FileSize);
        }

        protected DownloadOperationStartInfo StartInfo
        {
            get { return this.startInfo; }
        }

        protected override void OnWorkScheduled()
        {
        }

        protected override void OnStartWork()
        {
            ThreadPool.QueueUserWorkItem(state => this.Download());
        }

        protected override void OnCancelWork()
        {
            // The transfer stops at its next read and the operation ends as cancelled.
            this.cancelRequested = true;
        }

        protected override void OnFinishWork()
        {
        }

        /// <summary>
        /// Fetches the whole file from the mirror into FilePath. A WebException or IOException
        /// counts as a bad connection to the mirror.
        /// </summary>
        protected virtual void DownloadFile(IDownloadMirrorInfo mirror)
        {
            using (var response = this.CreateRequest(mirror.Address, mirror.AuthenticationCookie).GetResponse())
            using (var source = response.GetResponseStream())
            using (var target = File.Create(this.startInfo.FilePath))
            {
                this.Copy(source, target, response.ContentLength > 0 ? response.ContentLength : this.startInfo.FileSize);
            }
        }

        /// <summary>
        /// The SHA1 the file from this mirror must have; null or empty skips the check.
        /// </summary>
        protected virtual string GetExpectedSha1(IDownloadMirrorInfo mirror)
        {
            return mirror.Sha1;
        }

        protected HttpWebRequest CreateRequest(string address, Cookie cookie)
        {
            var request = (HttpWebRequest)WebRequest.Create(address);
            if (cookie != null)
            {
                request.CookieContainer = new CookieContainer();
                request.CookieContainer.Add(request.RequestUri, cookie);
            }

            return request;
        }

        /// <summary>
        /// Copies the response into the file, reporting progress against total bytes.
        /// </summary>
        protected void Copy(Stream source, Stream target, long total)
        {
            var buffer = new byte[BufferSize];
            int read;
            while ((read = source.Read(buffer, 0, buffer.Length)) > 0)
            {
                if (this.cancelRequested)
                {
                    throw new OperationCanceledException();
                }

                target.Write(buffer, 0, read);
                this.ReportProgress(target.Length, total);
            }
        }

        /// <summary>
        /// An error response holds its connection until it is closed.
        /// </summary>
        protected static void CloseResponse(Exception ex)
        {
            var webException = ex as WebException;
            if (webException != null && webException.Response != null)
            {
                webException.Response.Close();
            }
        }

        private void Download()
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(this.startInfo.FilePath));
                string error;
                Exception lastException;
                while (!this.TryMirrors(out error, out lastException))
                {
                    if (!this.startInfo.RetryCallback(error))
                    {
                        this.OnFailed(new ErrorDetails(new DownloadOperationException(error, lastException)));
                        return;
                    }
                }

                this.OnCompleted();
            }
            catch (OperationCanceledException)
            {
                File.Delete(this.startInfo.FilePath);
                this.OnCancelled();
            }
            catch (Exception ex)
            {
                this.OnFailed(new ErrorDetails(ex));
            }
        }

        /// <summary>
        /// One round over the mirrors; false with the last error when none gave an intact file.
        /// </summary>
        private bool TryMirrors(out string error, out Exception lastException)
        {
            error = "No download mirror is available.";
            lastException = null;
            var mirrors = this.startInfo.Mirrors.Where(m => !m.GetHasBadConnection()).ToList();
            foreach (var mirror in mirrors.Count > 0 ? mirrors : this.startInfo.Mirrors)
            {
                try
                {
                    this.DownloadFile(mirror);
                }
                catch (Exception ex) when (ex is WebException || ex is IOException)
                {
                    CloseResponse(ex);
                    mirror.SetHasBadConnection();
                    error = string.Format("Downloading {0} failed: {1}", mirror, ex.Message);
                    lastException = ex;
                    continue;
                }

                var sha1 = this.GetExpectedSha1(mirror);
                if (string.IsNullOrEmpty(sha1) || Sha1Helper.CheckSHA1Hash(this.startInfo.FilePath, sha1))
                {
                    return true;
                }

                error = string.Format("The file downloaded from {0} is corrupt: its SHA1 hash is not {1}.", mirror, sha1);
            }

            return false;
        }

        /// <summary>
        /// Reported each time the whole percentage moves, and at the end.
        /// </summary>
        private void ReportProgress(long received, long total)
        {
            var percentage = total > 0 ? (int)Math.Min(100, received * 100 / total) : 0;
            if (percentage != this.reportedPercentage || received == total)
            {
                this.reportedPercentage = percentage;
                this.OnProgressChanged(new DownloadOperationProgress("Downloading " + this.startInfo.OperationTitle, percentage, received, total));
            }
        }
    }
}
