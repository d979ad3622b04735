/*
 * Exposes a WPF UserControl as an INavigationPage: the page returns itself as its UI, and the
 * interface's DataContext reads and writes the control's own DataContext.
 */
using System.Windows.Controls;

namespace Telerik.CommonInstaller.InstallerUIBase.Navigation
{
    public class NavigationPageBase : UserControl, INavigationPage
    {
        public UserControl UIPage
        {
            get { return this; }
        }

        object INavigationPage.DataContext
        {
            get { return this.DataContext; }
            set { this.DataContext = value; }
        }
    }
}
