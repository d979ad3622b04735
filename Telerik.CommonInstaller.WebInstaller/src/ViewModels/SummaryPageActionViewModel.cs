/*
 * Describes one action on the summary page: a name, a label, a visibility flag and a command that
 * runs the given action.
 */
using System;
using Telerik.CommonInstaller.InstallerUIBase.Helpers;
using Telerik.CommonInstaller.InstallerUIBase.ViewModels;

namespace Telerik.CommonInstaller.WebInstaller.ViewModels
{
    public class SummaryPageActionViewModel : ViewModelBase
    {
        public SummaryPageActionViewModel(string name, string label, Action action)
        {
            this.Name = name;
            this.Label = label;
            this.Command = new DelegateCommand(action);
        }

        public string Name { get; private set; }
        public string Label { get; private set; }
        /// <summary>
        /// Has the only public setter, so visibility can change after construction while name,
        /// label and command stay fixed.
        /// </summary>
        public bool IsVisible { get; set; }

        public DelegateCommand Command { get; private set; }
    }
}
