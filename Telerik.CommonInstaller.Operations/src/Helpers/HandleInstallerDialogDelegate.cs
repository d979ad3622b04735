/*
 * Callback signature for showing an installer message with a dialog type and buttons, returning an
 * InstallerMessageResult.
 */
using Telerik.CommonInstaller.Installation.Helpers;

namespace Telerik.CommonInstaller.Operations.Helpers
{
    public delegate InstallerMessageResult HandleInstallerDialogDelegate(string message, DialogType dialogType, InstallerMessageButtons buttons);
}
