/*
 * The final wizard step, mapped to the last navigation bar item; its code-behind only loads the
 * XAML markup.
 */
using System.Windows.Controls;

using Telerik.CommonInstaller.InstallerUIBase.Navigation;

namespace Telerik.CommonInstaller.WebInstaller.Pages
{
    /// <summary>
    /// Interaction logic for SummaryPage.xaml
    /// </summary>
    public partial class SummaryPage : NavigationPageBase
    {
        public SummaryPage()
        {
            this.InitializeComponent();
        }
    }
}
