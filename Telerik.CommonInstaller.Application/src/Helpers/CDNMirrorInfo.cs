using System;
using Telerik.CommonInstaller.Operations.Download;

namespace Telerik.CommonInstaller.Application.Helpers
{
    /// <summary>
    /// Custom implementation of <see cref="ICdnMirrorInfo"/> interface containing
    /// mirror's unsecure address resolved by a given function on demand and caches for future calls.
    /// </summary>
    public class CDNMirrorInfo : DownloadMirrorInfo, ICdnMirrorInfo
    {
        /// <summary>
        /// Holds a delegate used for resolving the unsecure address on the fly
        /// in case it has not yet been resolved.
        /// </summary>
        private readonly Func<string> getUnsecureAddress;

        /// <summary>
        /// Holds the string representation of the mirror's address that is not secured with TLS.
        /// </summary>
        private string unsecureAddress;

        /// <summary>
        /// Initializes a new instance of the <see cref="CDNMirrorInfo" /> class
        /// containing a given address and a method used for resolving its unsecure address.
        /// </summary>
        /// <param name="address">The string representation of the network address.
        ///                       It can be an HTTPS address.
        /// </param>
        /// <param name="getUnsecureAddress">The getUnsecureAddress callback.</param>
        public CDNMirrorInfo(string address, Func<string> getUnsecureAddress)
            : base(address, null, null, 0)
        {
            this.getUnsecureAddress = getUnsecureAddress;
        }

        /// <summary>
        /// The delegate is invoked on the first read and its result is cached. If it returns null,
        /// it is invoked again on every later read. There is no locking, so concurrent first reads
        /// may each invoke it.
        /// </summary>
        public string UnsecureAddress
        {
            get
            {
                if (this.unsecureAddress == null)
                {
                    this.unsecureAddress = this.getUnsecureAddress.Invoke();
                }

                return this.unsecureAddress;
            }
        }
    }
}
