/*
 * The first wizard step, which the resolvers map to the Welcome bar item; its code-behind only
 * loads its XAML markup.
 */
using System.Windows;

using Telerik.CommonInstaller.InstallerUIBase.Navigation;

namespace Telerik.CommonInstaller.WebInstaller.Pages
{
    /// <summary>
    /// Interaction logic for ProductsSelectionPage.xaml
    /// </summary>
    public partial class ProductsSelectionPage : NavigationPageBase
    {
        public ProductsSelectionPage()
        {
            InitializeComponent();
        }
    }
}
