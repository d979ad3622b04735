/*
 * A troubleshooting view whose constructor only loads its XAML markup; the code-behind adds no
 * logic of its own.
 */
using System.Windows.Controls;
using Telerik.CommonInstaller.Application.Services;

namespace Telerik.CommonInstaller.WebInstaller.Dialogs.Views
{
    /// <summary>
    /// Interaction logic for ConnectivityTroubleshootingView.xaml
    /// </summary>
    public partial class ConnectivityTroubleshootingView : UserControl
    {
        public ConnectivityTroubleshootingView()
        {
            this.InitializeComponent();
        }
    }
}
