/*
 * A view shown as a modal dialog that returns the chosen DialogOption and also exposes it as a
 * settable result.
 */
using Telerik.CommonInstaller.Application.Helpers;

namespace Telerik.CommonInstaller.InstallerUIBase.Dialogs.Interfaces
{
    public interface IDialogView : IView
    {
        DialogOption DialogResult { get; set; }

        DialogOption ShowDialog();
    }
}
