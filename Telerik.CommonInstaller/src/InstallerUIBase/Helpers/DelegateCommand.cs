/*
 * Wraps a delegate as an ICommand whose enablement is a stored flag, not a predicate. The public
 * CanExecute property starts true, and ICommand.CanExecute returns it for any parameter. Setting
 * the property raises CanExecuteChanged only when the value actually changes, so bound controls
 * refresh.
 */
using System;
using System.Windows.Input;

namespace Telerik.CommonInstaller.InstallerUIBase.Helpers
{
    /// <summary>
    /// A command that runs a delegate. Its owner switches it on and off through CanExecute.
    /// </summary>
    public class DelegateCommand : ICommand
    {
        private readonly Action<object> execute;
        private bool canExecute = true;

        public DelegateCommand(Action<object> execute)
        {
            this.execute = execute;
        }

        /// <summary>
        /// The command parameter is dropped for actions that take none.
        /// </summary>
        public DelegateCommand(Action execute)
            : this(parameter => execute())
        {
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute
        {
            get
            {
                return this.canExecute;
            }

            set
            {
                if (this.canExecute == value)
                {
                    return;
                }

                this.canExecute = value;

                if (this.CanExecuteChanged != null)
                {
                    this.CanExecuteChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Implemented explicitly because the public property shares this name.
        /// </summary>
        bool ICommand.CanExecute(object parameter)
        {
            return this.canExecute;
        }

        public void Execute(object parameter)
        {
            this.execute(parameter);
        }
    }
}
