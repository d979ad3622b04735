/*
 * Code-behind for the products installation summary control, whose constructor only builds its
 * XAML-defined content through InitializeComponent.
 */
namespace Telerik.CommonInstaller.WebInstaller.Controls
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for ProductsInstallationSummary.xaml
    /// </summary>
    public partial class ProductsInstallationSummary : UserControl
    {
        public ProductsInstallationSummary()
        {
            this.InitializeComponent();
        }
    }
}
