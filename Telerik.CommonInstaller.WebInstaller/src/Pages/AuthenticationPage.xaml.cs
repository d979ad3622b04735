using System.Windows;
using System.Windows.Controls;
using Telerik.CommonInstaller.InstallerUIBase.Navigation;


namespace Telerik.CommonInstaller.WebInstaller.Pages
{
    /// <summary>
    /// Interaction logic for AuthenticationPage.xaml
    /// </summary>
    public partial class AuthenticationPage : NavigationPageBase
    {
        private const string RedirectUri = "http://uri.client.installer";

        public AuthenticationPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// This is the sign-in step. Both resolvers key on this type, giving "Registration" in the
        /// bar and "Sign Up or Log In" as the title.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            ((Button)sender).Focus(); // to remove the focus style from other controls
        }
    }
}
