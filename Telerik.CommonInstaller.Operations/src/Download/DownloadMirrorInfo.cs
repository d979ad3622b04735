using System.Net;

namespace Telerik.CommonInstaller.Operations.Download
{
    /// <summary>
    /// One address a file can be downloaded from, with the cookie it needs, the SHA1 the file must
    /// have (none: not checked) and the client it is served to.
    /// </summary>
    public class DownloadMirrorInfo : IDownloadMirrorInfo
    {
        public DownloadMirrorInfo(string address)
            : this(address, null, null, 0)
        {
        }

        public DownloadMirrorInfo(string address, Cookie authenticationCookie, string sha1, int clientId)
        {
            this.Address = address;
            this.AuthenticationCookie = authenticationCookie;
            this.Sha1 = sha1;
            this.ClientId = clientId;
        }

        public string Address { get; private set; }

        public Cookie AuthenticationCookie { get; private set; }

        public int ClientId { get; private set; }

        public string Sha1 { get; private set; }

        /// <summary>
        /// False once the mirror had a bad connection; a subclass may keep one flag for all the
        /// mirrors of its kind.
        /// </summary>
        protected virtual bool ShouldBeUsed { get; set; } = true;

        public bool GetHasBadConnection()
        {
            return !this.ShouldBeUsed;
        }

        public void SetHasBadConnection()
        {
            this.ShouldBeUsed = false;
        }

        public override string ToString()
        {
            return this.Address;
        }
    }
}
