/*
 * Dialog window shown when the application is deprecated, closed from a button handler.
 */
using System.Windows;
using Telerik.CommonInstaller.InstallerUIBase.Dialogs;

namespace Telerik.CommonInstaller.WebInstaller.Dialogs
{
    public partial class ApplicationDeprecatedDialog : SessionEndWindow
    {
        public ApplicationDeprecatedDialog()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Any button wired to this handler closes the window.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
