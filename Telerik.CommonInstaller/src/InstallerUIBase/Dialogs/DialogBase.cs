using System.Windows;
using Telerik.CommonInstaller.Application.Helpers;
using Telerik.CommonInstaller.InstallerUIBase.Dialogs.Interfaces;

namespace Telerik.CommonInstaller.InstallerUIBase.Dialogs
{
    /// <summary>
    /// A modal window that reports the option the user chose; closed any other way it reports None.
    /// </summary>
    public class DialogBase : Window, IDialogView
    {
        public new DialogOption DialogResult { get; set; }

        public new DialogOption ShowDialog()
        {
            base.ShowDialog();
            return this.DialogResult;
        }
    }
}
