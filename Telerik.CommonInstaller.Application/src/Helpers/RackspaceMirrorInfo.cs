/*
 * Download mirror built from either installer or control panel release info; both constructors
 * copy the URL, authentication cookie, SHA-1 hash and client id into the base mirror info.
 */
using Telerik.CommonInstaller.Operations.Download;
using Telerik.WebSite.DataContracts;

namespace Telerik.CommonInstaller.Application.Helpers
{
    public class RackspaceMirrorInfo : DownloadMirrorInfo
    {
        public RackspaceMirrorInfo(InstallerDownloadInfo releaseInfo) :
            base(releaseInfo.DownloadUrl, releaseInfo.AuthenticationCookie, releaseInfo.Sha1Hash, releaseInfo.ClientId)
        {
        }

        public RackspaceMirrorInfo(ControlPanelReleaseInfo releaseInfo) :
            base(releaseInfo.DownloadUrl, releaseInfo.AuthenticationCookie, releaseInfo.Sha1Hash, releaseInfo.ClientId)
        {
        }

        /// <summary>
        /// By default Rackspace should be used.
        /// </summary>
        protected override bool ShouldBeUsed 
        {
            get
            {
                // The backing flag is static, so setting ShouldBeUsed on any instance changes it
                // for every RackspaceMirrorInfo, and it starts out true.
                return shouldUseRackspace;
            }
            set
            {
                shouldUseRackspace = value;   
            }
        }

        private static bool shouldUseRackspace = true;
    }
}
