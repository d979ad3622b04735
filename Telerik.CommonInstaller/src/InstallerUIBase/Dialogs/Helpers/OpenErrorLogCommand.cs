using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Input;

namespace Telerik.CommonInstaller.InstallerUIBase.Dialogs.Helpers
{
    /// <summary>
    /// Opens an installation log in its default viewer; it can run only when the log exists.
    /// </summary>
    public class OpenErrorLogCommand : ICommand
    {
        private readonly string logPath;

        public OpenErrorLogCommand(string logPath)
        {
            this.logPath = logPath;
        }

        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public bool CanExecute(object parameter)
        {
            return !string.IsNullOrEmpty(this.logPath) && File.Exists(this.logPath);
        }

        public void Execute(object parameter)
        {
            Process.Start(this.logPath);
        }
    }
}
