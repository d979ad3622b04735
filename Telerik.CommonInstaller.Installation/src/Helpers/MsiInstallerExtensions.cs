/*
 * Translates between the Windows Installer library's message enums and this installer's own dialog
 * enums, so DialogHandlerBase.ShowDialog can pass an engine message to OnDialogRequest and hand
 * the answer back. Each conversion is a one-to-one switch; a value with no case throws
 * InvalidCastException instead of falling back to a default.
 */
namespace Telerik.CommonInstaller.Installation.Helpers
{
    using System;
    using Microsoft.Deployment.WindowsInstaller;

    internal static class MsiInstallerExtensions
    {
        /// <summary>
        /// Maps six button sets by name; any other MessageButtons value reaches the default branch.
        /// </summary>
        public static InstallerMessageButtons ToInstallerMessageButtons(this MessageButtons buttons)
        {
            switch (buttons)
            {
                case MessageButtons.AbortRetryIgnore:
                    return InstallerMessageButtons.AbortRetryIgnore;
                case MessageButtons.OK:
                    return InstallerMessageButtons.OK;
                case MessageButtons.OKCancel:
                    return InstallerMessageButtons.OKCancel;
                case MessageButtons.RetryCancel:
                    return InstallerMessageButtons.RetryCancel;
                case MessageButtons.YesNo:
                    return InstallerMessageButtons.YesNo;
                case MessageButtons.YesNoCancel:
                    return InstallerMessageButtons.YesNoCancel;
                default:
                    // The exception leaves ShowDialog, and so the MSI message callback, instead of
                    // a guessed button set being shown.
                    throw new InvalidCastException(
                        "Could not convert MessageButtons to InstallerMessageButtons with value " + buttons);
            }
        }

        /// <summary>
        /// Reverse direction: turns the handler's answer back into the MessageResult returned to
        /// the engine from the UI callback. Nine results are mapped, including None and Error.
        /// </summary>
        public static MessageResult ToMessageResult(this InstallerMessageResult result)
        {
            switch (result)
            {
                case InstallerMessageResult.Abort:
                    return MessageResult.Abort;
                case InstallerMessageResult.Cancel:
                    return MessageResult.Cancel;
                case InstallerMessageResult.Error:
                    return MessageResult.Error;
                case InstallerMessageResult.Ignore:
                    return MessageResult.Ignore;
                case InstallerMessageResult.No:
                    return MessageResult.No;
                case InstallerMessageResult.None:
                    return MessageResult.None;
                case InstallerMessageResult.OK:
                    return MessageResult.OK;
                case InstallerMessageResult.Retry:
                    return MessageResult.Retry;
                case InstallerMessageResult.Yes:
                    return MessageResult.Yes;
                default:
                    throw new InvalidCastException(
                        "Could not convert InstallerMessageResult to MessageResult with value " + result);
            }
        }

        /// <summary>
        /// Maps exactly the eight message kinds that MsiOperator.OnMsiMessageReceived routes to
        /// ShowDialog; progress and action messages go to the progress counter and never come here
        /// from that route.
        /// </summary>
        public static DialogType ToDialogType(this InstallMessage message)
        {
            switch (message)
            {
                case InstallMessage.Error:
                    return DialogType.Error;
                case InstallMessage.Warning:
                    return DialogType.Warning;
                case InstallMessage.User:
                    return DialogType.UserMessage;
                case InstallMessage.ShowDialog:
                    return DialogType.ShowDialog;
                case InstallMessage.ResolveSource:
                    return DialogType.ResolveSource;
                case InstallMessage.OutOfDiskSpace:
                    return DialogType.OutOfDiskSpace;
                case InstallMessage.FilesInUse:
                    return DialogType.FilesInUse;
                case InstallMessage.FatalExit:
                    return DialogType.FatalExit;
                default:
                    // Reached only for message kinds outside the eight routed to the dialog
                    // handler.
                    throw new InvalidCastException(
                        "Could not convert InstallMessage to DialogType with value " + message);
            }
        }
    }
}
