using System;

namespace Telerik.CommonInstaller.Operations.Download
{
    /// <summary>
    /// Ends a download that no mirror could serve intact; InnerException is the last transfer
    /// failure, if there was one.
    /// </summary>
    public class DownloadOperationException : Exception
    {
        public DownloadOperationException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
