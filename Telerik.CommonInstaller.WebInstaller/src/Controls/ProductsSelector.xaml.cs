/*
 * Code-behind for a product list whose collection view source filter lets through only products
 * marked visible.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Telerik.CommonInstaller.WebInstaller.Controls.ViewModels;

namespace Telerik.CommonInstaller.WebInstaller.Controls
{
    public partial class ProductsSelector : UserControl
    {
        public ProductsSelector()
        {
            this.InitializeComponent();
        }

        private void ProductsViewSource_Filter(object sender, FilterEventArgs e)
        {
            var product = e.Item as ProductViewModel;
            // Products not marked visible are rejected, so they stay in the source collection but
            // are hidden from the view.
            if (product.Visible)
            {
                e.Accepted = true;
                return;
            }

            e.Accepted = false;
        }
    }
}
