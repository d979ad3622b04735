/*
 * Code-behind for a navigation page whose constructor builds its XAML-defined interface and whose
 * click handler moves keyboard focus onto the clicked button.
 */
using System.Windows;
using System.Windows.Controls;
using Telerik.CommonInstaller.InstallerUIBase.Navigation;

namespace Telerik.CommonInstaller.WebInstaller.Pages
{
    /// <summary>
    /// Interaction logic for ProductsPreviewPage.xaml
    /// </summary>
    public partial class ProductsPreviewPage : NavigationPageBase
    {
        public ProductsPreviewPage()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Expects the sender to be a Button, and focuses it so that button holds keyboard focus
        /// after the click.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            (sender as Button).Focus();
        }
    }
}
