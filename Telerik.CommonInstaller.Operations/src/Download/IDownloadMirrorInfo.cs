/*
 * Describes a download source: its address, authentication cookie, client id, SHA-1 string, and a
 * bad-connection flag that callers can set but not clear.
 */
using System.Net;

namespace Telerik.CommonInstaller.Operations.Download
{
    public interface IDownloadMirrorInfo
    {
        string Address { get; }
        Cookie AuthenticationCookie { get; }
        int ClientId { get; }
        string Sha1 { get; }
        bool GetHasBadConnection();
        void SetHasBadConnection();
        string ToString();
    }
}
