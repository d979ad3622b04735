using System.Windows;

namespace Telerik.CommonInstaller.InstallerUIBase.Dialogs
{
    /// <summary>
    /// Base of the windows shown in place of the main window when the session cannot go on.
    /// </summary>
    public class SessionEndWindow : Window
    {
    }
}
