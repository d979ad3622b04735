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
            this.Option = option;
            this.Command = new DelegateCommand(() =>
                {
                    view.DialogResult = option;
                    view.Close();
                });
        }

        public DialogOption Option { get; private set; }

        public string Text
        {
            get
            {
                return this.Option.ToString();
            }
        }

        public ICommand Command { get; private set; }
    }
}
