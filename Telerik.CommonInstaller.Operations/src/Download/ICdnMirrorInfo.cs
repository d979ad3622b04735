namespace Telerik.CommonInstaller.Operations.Download
{
    /// <summary>
    /// A CDN mirror that also serves the file over plain HTTP, for when the secure address fails.
    /// </summary>
    public interface ICdnMirrorInfo : IDownloadMirrorInfo
    {
        string UnsecureAddress { get; }
    }
}
