using System.Windows.Input;
using Telerik.CommonInstaller.Application.Helpers;
using Telerik.CommonInstaller.InstallerUIBase.Dialogs.Interfaces;
using Telerik.CommonInstaller.InstallerUIBase.Helpers;

namespace Telerik.CommonInstaller.InstallerUIBase.Dialogs.Helpers
{
    /// <summary>
    /// A dialog button: pressing it sets the dialog's result to its option and closes the dialog.
    /// </summary>
    public class DialogButton
    {
        public DialogButton(DialogOption option, IDialogView view)
        {
            this.Text = option.ToString();
            this.Command = new DelegateCommand(() =>
                {
                    view.DialogResult = option;
                    view.Close();
                });
        }

        public string Text { get; private set; }

        public ICommand Command { get; private set; }
    }
}
