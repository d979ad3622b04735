/*
 * Fetches one release file as a series of HTTP range requests, appending each reply to the target
 * file until the server's stated total is reached. DownloadFile wraps one secure attempt and one
 * unsecure retry in the shared download log's start and end entries. The hash check uses the
 * release file's hash instead of the mirror's.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;

namespace Telerik.CommonInstaller.Operations.Download
{
    /// <summary>
    /// Downloads from the CDN mirror in byte ranges of ChunkSize, falling back to its plain HTTP
    /// address when the secure one fails, and reports the download to the download log.
    /// </summary>
    internal class ByteRangeDownloadOperation : DownloadOperation
    {
        /// <summary>
        /// 6 MiB, which is 6,291,456 bytes per request.
        /// </summary>
        private const long ChunkSize = 6 * 1024 * 1024;

        public ByteRangeDownloadOperation(ByteRangeDownloadOperationStartInfo startInfo)
            : base(startInfo)
        {
        }

        private ByteRangeDownloadOperationStartInfo RangeStartInfo
        {
            get { return (ByteRangeDownloadOperationStartInfo)this.StartInfo; }
        }

        protected override void DownloadFile(IDownloadMirrorInfo mirror)
        {
            var log = DownloadOperationStartInfo.DownloadLog;
            var stopwatch = Stopwatch.StartNew();
            // The finally block logs this even when an exception escapes to the base class's
            // mirror loop.
            var status = "Failed";
            if (log != null)
            {
                log.LogFileDownloadStart(this.RangeStartInfo.File);
            }

            try
            {
                try
                {
                    this.DownloadRanges(mirror.Address);
                }
                catch (Exception ex) when (ex is WebException || ex is IOException)
                {
                    // Releases the failed response's connection; File.Create then truncates, so
                    // the retry restarts at byte zero.
                    CloseResponse(ex);
                    // An exception here propagates, and TryMirrors marks the mirror as having a
                    // bad connection.
                    this.DownloadRanges(((ICdnMirrorInfo)mirror).UnsecureAddress);
                }

                status = "Completed";
            }
            finally
            {
                if (log != null)
                {
                    // Truncated to whole seconds, so 12.9 s logs 12.
                    log.LogFileDownloadEnd(this.RangeStartInfo.File, status, (int)stopwatch.Elapsed.TotalSeconds);
                }
            }
        }

        protected override string GetExpectedSha1(IDownloadMirrorInfo mirror)
        {
            return this.RangeStartInfo.File.Hash;
        }

        /// <summary>
        /// Asks for the next range until the file holds the total that Content-Range gives
        /// ("bytes first-last/total"); a server that answers without a range fails the address.
        /// </summary>
        private void DownloadRanges(string address)
        {
            using (var target = File.Create(this.StartInfo.FilePath))
            {
                // This is only a starting value; each Content-Range total replaces it, so a wrong
                // FileSize cannot end the loop early.
                var total = this.StartInfo.FileSize;
                do
                {
                    var request = this.CreateRequest(address, null);
                    // Both ends are inclusive, so the first request asks for bytes 0 to 6291455
                    // and the next starts at the current file length.
                    request.AddRange(target.Length, target.Length + ChunkSize - 1);
                    using (var response = (HttpWebResponse)request.GetResponse())
                    using (var source = response.GetResponseStream())
                    {
                        var range = response.Headers[HttpResponseHeader.ContentRange];
                        if (response.StatusCode != HttpStatusCode.PartialContent || range == null)
                        {
                            throw new WebException(string.Format("{0} does not serve byte ranges.", address));
                        }

                        // "bytes 0-6291455/15000000" gives 15000000, which takes three requests to
                        // fill.
                        total = long.Parse(range.Substring(range.LastIndexOf('/') + 1));
                        this.Copy(source, target, total);
                    }
                }
                while (target.Length < total);
            }
        }
    }
}
