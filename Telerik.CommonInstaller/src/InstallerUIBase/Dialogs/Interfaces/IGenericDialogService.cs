/*
 * Opens WPF windows by type, either modally or not and optionally with a data context, and shows a
 * titled message dialog that returns whichever option the user picks from the given list. The
 * AdvancedViewModelBase overload also requires the window to implement IView.
 */
using System.Collections.Generic;
using Telerik.CommonInstaller.Application.Helpers;
using Telerik.CommonInstaller.InstallerUIBase.ViewModels;
using SystemWindow = System.Windows.Window;

namespace Telerik.CommonInstaller.InstallerUIBase.Dialogs.Interfaces
{
    public interface IGenericDialogService
    {
        void ShowDialog<T>() where T : SystemWindow, new();

        void ShowDialog<T>(ViewModelBase dataContext) where T : SystemWindow, new();

        void ShowDialog<T>(AdvancedViewModelBase dataContext) where T : SystemWindow, IView, new();

        DialogOption ShowDialog(string title, string message, IList<DialogOption> options);

        void Show<T>() where T : SystemWindow, new();
    }
}
