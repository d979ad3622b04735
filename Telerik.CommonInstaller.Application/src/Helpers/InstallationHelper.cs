using System;
using System.IO;
using Telerik.CommonInstaller.SystemWrappers.Helpers;

namespace Telerik.CommonInstaller.Application.Helpers
{
    /// <summary>
    /// The folders and choices an installation reads from the user settings: where installers are
    /// downloaded, where products install by default, and whether earlier parallel versions stay.
    /// An empty folder setting means the default folder.
    /// </summary>
    public class InstallationHelper
    {
        private static readonly InstallationHelper instance = new InstallationHelper();

        public static InstallationHelper Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Created when missing, since the downloads are written into it.
        /// </summary>
        public string DownloadDir
        {
            get
            {
                string downloadDir = Settings.Default.DownloadLocation;
                if (string.IsNullOrEmpty(downloadDir))
                {
                    downloadDir = new DirectoryLocator().GetDownloadDirectory();
                }

                Directory.CreateDirectory(downloadDir);
                return downloadDir;
            }
        }

        /// <summary>
        /// A folder set here is saved in the user settings and is the default of later runs.
        /// </summary>
        public string DefaultInstallDir
        {
            get
            {
                string installDir = Settings.Default.InstallLocation;
                if (string.IsNullOrEmpty(installDir))
                {
                    installDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), "Telerik");
                }

                return installDir;
            }

            set
            {
                Settings.Default.InstallLocation = value;
                Settings.Default.Save();
            }
        }

        public bool KeepPreviousParallelVersions
        {
            get { return Settings.Default.KeepPreviousParallelVersions; }
        }
    }
}
