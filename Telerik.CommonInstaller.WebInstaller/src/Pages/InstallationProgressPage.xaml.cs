/*
 * A wizard page whose code-behind only loads its XAML; the resolvers map its type to the
 * Installation bar item and a title.
 */
using System.Windows.Controls;

using Telerik.CommonInstaller.InstallerUIBase.Navigation;

namespace Telerik.CommonInstaller.WebInstaller.Pages
{
    /// <summary>
    /// Interaction logic for InstallationProgressPage.xaml
    /// </summary>
    public partial class InstallationProgressPage : NavigationPageBase
    {
        public InstallationProgressPage()
        {
            this.InitializeComponent();
        }
    }
}
