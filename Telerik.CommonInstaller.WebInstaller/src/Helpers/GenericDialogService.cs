/*
 * Opens any Window type with a parameterless constructor, owned by the main window, either modally
 * or not. Message dialogs go to an InstallerDialogService with the same owner.
 */
using System.Collections.Generic;
using System.Windows;
using Telerik.CommonInstaller.Application.Helpers;
using Telerik.CommonInstaller.InstallerUIBase.Dialogs.Interfaces;
using Telerik.CommonInstaller.InstallerUIBase.ViewModels;

namespace Telerik.CommonInstaller.WebInstaller.Helpers
{
    /// <summary>
    /// Opens windows of a given type over the main window.
    /// </summary>
    public class GenericDialogService : IGenericDialogService
    {
        private readonly Window owner;

        public GenericDialogService(Window owner)
        {
            this.owner = owner;
        }

        public void ShowDialog<T>() where T : Window, new()
        {
            // Blocks until the window closes.
            this.Create<T>().ShowDialog();
        }

        public void ShowDialog<T>(ViewModelBase dataContext) where T : Window, new()
        {
            var window = this.Create<T>();
            window.DataContext = dataContext;
            window.ShowDialog();
        }

        public void ShowDialog<T>(AdvancedViewModelBase dataContext) where T : Window, IView, new()
        {
            var window = this.Create<T>();
            // View is set before DataContext, so the view model already has its window when the
            // bindings first read it.
            dataContext.View = window;
            window.DataContext = dataContext;
            window.ShowDialog();
        }

        public DialogOption ShowDialog(string title, string message, IList<DialogOption> options)
        {
            // A new service is built per call. The option the user picked comes back.
            return new InstallerDialogService(this.owner).ShowDialog(title, message, options);
        }

        public void Show<T>() where T : Window, new()
        {
            // Returns at once and leaves the window open.
            this.Create<T>().Show();
        }

        private T Create<T>() where T : Window, new()
        {
            // An owned window stays above its owner and is minimized and closed with it.
            return new T { Owner = this.owner };
        }
    }
}
