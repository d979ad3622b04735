/*
 * A dialog view whose code-behind only loads its XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace Telerik.CommonInstaller.WebInstaller.Dialogs.Views
{
    public partial class BasicDialogView : UserControl
    {
        public BasicDialogView()
        {
            this.InitializeComponent();
        }
    }
}
