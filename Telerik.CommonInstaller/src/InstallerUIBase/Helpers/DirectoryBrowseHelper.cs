using System.Windows.Forms;

namespace Telerik.CommonInstaller.InstallerUIBase.Helpers
{
    /// <summary>
    /// Lets the user pick a folder.
    /// </summary>
    public static class DirectoryBrowseHelper
    {
        /// <summary>
        /// Opens the folder browser on the given folder; returns the chosen folder, or the given one
        /// when the user cancels.
        /// </summary>
        public static string BrowseForFolder(string selectedPath)
        {
            using (var dialog = new FolderBrowserDialog { SelectedPath = selectedPath })
            {
                return dialog.ShowDialog() == DialogResult.OK ? dialog.SelectedPath : selectedPath;
            }
        }
    }
}
