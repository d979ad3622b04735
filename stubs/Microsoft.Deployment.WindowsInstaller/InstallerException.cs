// Stand-in for the Windows Installer managed API (Microsoft.Deployment.WindowsInstaller): the
// exceptions a failed or cancelled install throws.
using System;

namespace Microsoft.Deployment.WindowsInstaller
{
    /// <summary>
    /// An install, repair or removal failed.
    /// </summary>
    public class InstallerException : SystemException
    {
        public InstallerException(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// The user cancelled the install through the UI handler; nothing was changed.
    /// </summary>
    public class InstallCanceledException : InstallerException
    {
        public InstallCanceledException()
            : base("The installation was cancelled by the user.")
        {
        }
    }
}
