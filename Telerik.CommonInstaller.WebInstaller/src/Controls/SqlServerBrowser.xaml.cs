using System.Windows;
using System.Windows.Controls;
using Telerik.CommonInstaller.InstallerUIBase.ViewModels;

namespace Telerik.CommonInstaller.WebInstaller.Controls
{
    public partial class SqlServerBrowser : UserControl
    {
        /// <summary>
        /// Database server browser; its markup is in XAML.
        /// </summary>
        public SqlServerBrowser()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// A password box cannot be bound, so the typed password is handed to the field here.
        /// </summary>
        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            ((SqlServerFieldViewModel)this.DataContext).SqlServerAuthenticationPassword = ((PasswordBox)sender).Password;
        }
    }
}
