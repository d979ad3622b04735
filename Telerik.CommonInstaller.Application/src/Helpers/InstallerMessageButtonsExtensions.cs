/*
 * Translates an installer message-box button set into the ordered list of dialog options to show,
 * one option per button.
 */
namespace Telerik.CommonInstaller.Application.Helpers
{
    using System;
    using System.Collections.Generic;
    using Telerik.CommonInstaller.Installation.Helpers;

    public static class InstallerMessageButtonsExtensions
    {
        /// <summary>
        /// Options follow the order of the buttons in the enum member's name; for example,
        /// YesNoCancel gives Yes, No, Cancel. A new list is built on every call.
        /// </summary>
        public static List<DialogOption> ToDialogOptionsList(this InstallerMessageButtons buttons)
        {
            var options = new List<DialogOption>();

            switch (buttons)
            {
                case InstallerMessageButtons.AbortRetryIgnore:
                    options.Add(DialogOption.Abort);
                    options.Add(DialogOption.Retry);
                    options.Add(DialogOption.Ignore);
                    break;
                case InstallerMessageButtons.Ok:
                    options.Add(DialogOption.OK);
                    break;
                case InstallerMessageButtons.OkCancel:
                    options.Add(DialogOption.OK);
                    options.Add(DialogOption.Cancel);
                    break;
                case InstallerMessageButtons.RetryCancel:
                    options.Add(DialogOption.Retry);
                    options.Add(DialogOption.Cancel);
                    break;
                case InstallerMessageButtons.YesNo:
                    options.Add(DialogOption.Yes);
                    options.Add(DialogOption.No);
                    break;
                case InstallerMessageButtons.YesNoCancel:
                    options.Add(DialogOption.Yes);
                    options.Add(DialogOption.No);
                    options.Add(DialogOption.Cancel);
                    break;
                // Any value without a case throws instead of returning an empty list, including an
                // enum member added later. The exception message includes the offending value.
                default:
                    throw new InvalidOperationException("Unexpected InstallerMessageButtons value: " + buttons);
            }

            return options;
        }
    }
}
