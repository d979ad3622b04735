/*
 * Adapts a dialog-handling delegate to the DialogHandlerBase type that the installers expect. Each
 * dialog request is passed to the delegate, and its result is returned unchanged.
 */
using Telerik.CommonInstaller.Installation;
using Telerik.CommonInstaller.Installation.DialogHandler;
using Telerik.CommonInstaller.Installation.Helpers;

namespace Telerik.CommonInstaller.Operations.Helpers
{
    /// <summary>
    /// The start-info classes build one of these around the delegate they receive. The installers
    /// and operations then use this wrapper whenever they need to show a dialog.
    /// </summary>
    internal class DialogHandler : DialogHandlerBase
    {
        private readonly HandleInstallerDialogDelegate handler;

        public DialogHandler(HandleInstallerDialogDelegate handler)
        {
            this.handler = handler;
        }

        public override InstallerMessageResult OnDialogRequest(string message, DialogType dialogType, InstallerMessageButtons buttons)
        {
            return handler(message, dialogType, buttons);
        }
    }
}
