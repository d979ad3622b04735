using System.Windows;
using System.Windows.Controls;
using Telerik.CommonInstaller.InstallerUIBase.ViewModels;

namespace Telerik.CommonInstaller.WebInstaller.Controls
{
    public partial class LogInFormView : UserControl
    {
        /// <summary>
        /// Sign-in form; its markup is in XAML.
        /// </summary>
        public LogInFormView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A password box cannot be bound, so the typed password is handed to the form here.
        /// </summary>
        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            ((LoginFormViewModel)this.DataContext).PasswordField.Value = ((PasswordBox)sender).Password;
        }
    }
}
