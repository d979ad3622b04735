/*
 * Shows titled message dialogs in three forms: one with no choices, one that returns the
 * DialogOption picked from a list, and one that also passes a RequestedDialogType.
 */
using System.Collections.Generic;
using Telerik.CommonInstaller.Application.Helpers;

namespace Telerik.CommonInstaller.InstallerUIBase.Dialogs.Interfaces
{
    public interface IInstallerDialogService
    {
        void ShowDialog(string title, string message);

        DialogOption ShowDialog(string title, string message, IList<DialogOption> options);

        DialogOption ShowDialog(string title, string message, IList<DialogOption> options, RequestedDialogType requestedDialogType);
    }
}
