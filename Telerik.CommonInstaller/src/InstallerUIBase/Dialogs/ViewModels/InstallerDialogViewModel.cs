/*
 * Holds the title, message and buttons shown by an installer dialog. The full constructor turns
 * each dialog option into a button bound to the given view, while the parameterless one leaves all
 * three properties null.
 */
using System.Collections.Generic;
using Telerik.CommonInstaller.Application.Helpers;
using Telerik.CommonInstaller.InstallerUIBase.Dialogs.Helpers;
using Telerik.CommonInstaller.InstallerUIBase.Dialogs.Interfaces;
using Telerik.CommonInstaller.InstallerUIBase.ViewModels;

namespace Telerik.CommonInstaller.InstallerUIBase.Dialogs.ViewModels
{
    /// <summary>
    /// Plain class with no change notification, so the values set by the constructor are the ones
    /// the view sees when it binds.
    /// </summary>
    public class InstallerDialogViewModel
    {
        public InstallerDialogViewModel()
        {
        }

        public InstallerDialogViewModel(string title, string message, IList<DialogOption> options, IDialogView view)
        {
            this.Title = title;
            this.Message = message;
            this.Buttons = this.GenerateButtons(options, view);
        }

        public string Title { get; set; }

        public string Message { get; set; }

        public List<DialogButton> Buttons { get; set; }

        /// <summary>
        /// Keeps the order of the options, and every button receives the same view instance; a null
        /// option list throws when enumerated, and an empty one yields no buttons.
        /// </summary>
        private List<DialogButton> GenerateButtons(IList<DialogOption> dialogOptions, IDialogView view)
        {
            var buttons = new List<DialogButton>();
            foreach (var option in dialogOptions)
            {
                DialogButton b = new DialogButton(option, view);
                buttons.Add(b);
            }

            return buttons;
        }
    }
}
