/*
 * Code-behind for a folder picker whose browse handler opens a folder dialog and writes the chosen
 * path into the text box.
 */
using System.Windows;
using System.Windows.Controls;
using Telerik.CommonInstaller.InstallerUIBase.Helpers;

namespace Telerik.CommonInstaller.WebInstaller.Controls
{
    public partial class DirectoryBrowser : UserControl
    {
        public DirectoryBrowser()
        {
            this.InitializeComponent();
        }

        private void BrowseFolder(object sender, RoutedEventArgs e)
        {
            this.directoryTextBox.Focus();
            // The current text is passed in, and whatever the helper returns replaces it.
            this.directoryTextBox.Text = DirectoryBrowseHelper.BrowseForFolder(this.directoryTextBox.Text);
        }
    }
}
