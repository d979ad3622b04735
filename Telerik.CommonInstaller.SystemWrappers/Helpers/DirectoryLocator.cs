using System;
using System.IO;

namespace Telerik.CommonInstaller.SystemWrappers.Helpers
{
    /// <summary>
    /// The installer's per-user folders under the local application data folder. The folders are
    /// not created here.
    /// </summary>
    public class DirectoryLocator
    {
        public virtual string GetLogDirectory()
        {
            return this.GetInstallerDirectory("Logs");
        }

        public virtual string GetUserSettingsDirectory()
        {
            return this.GetInstallerDirectory("UserSettings");
        }

        public virtual string GetDownloadDirectory()
        {
            return this.GetInstallerDirectory("Downloads");
        }

        private string GetInstallerDirectory(string name)
        {
            var localApplicationData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            return Path.Combine(localApplicationData, "Telerik", "WebInstaller", name);
        }
    }
}
