/*
 * The options step of the wizard; the code-behind just loads its XAML markup in the constructor.
 */
using System.Windows;
using System.Windows.Controls;

using Telerik.CommonInstaller.InstallerUIBase.Navigation;

namespace Telerik.CommonInstaller.WebInstaller.Pages
{
    public partial class ProductsOptionPage : NavigationPageBase
    {
        public ProductsOptionPage()
        {
            InitializeComponent();
        }
    }
}
