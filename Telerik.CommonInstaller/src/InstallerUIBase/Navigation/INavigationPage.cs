/*
 * A navigation page that exposes its WPF UserControl and a settable data context.
 */
using System.Windows.Controls;

namespace Telerik.CommonInstaller.InstallerUIBase.Navigation
{
    public interface INavigationPage
    {
        UserControl UIPage { get; }

        object DataContext { get; set; }
    }
}
