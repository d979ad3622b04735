/*
 * Holds one navigation bar step's name, whether it is the last step, and its state. The state
 * change is raised to bindings only when the value actually changes.
 */
using Telerik.CommonInstaller.InstallerUIBase.ViewModels;

namespace Telerik.CommonInstaller.WebInstaller.Helpers
{
    /// <summary>
    /// One step of the navigation bar and where it stands relative to the current page.
    /// </summary>
    public class NavigationBarItem : ViewModelBase
    {
        /// <summary>
        /// Every step starts as not passed.
        /// </summary>
        private NavigationBarItemState navigationBarItemState = NavigationBarItemState.NotPassed;

        public NavigationBarItem(string name, bool isLast = false)
        {
            this.Name = name;
            this.IsLast = isLast;
        }

        public string Name { get; private set; }

        public bool IsLast { get; private set; }

        public NavigationBarItemState NavigationBarItemState
        {
            get
            {
                return this.navigationBarItemState;
            }

            set
            {
                // Assigning the current state again raises no notification.
                if (this.navigationBarItemState == value)
                {
                    return;
                }

                this.navigationBarItemState = value;
                // The name must match the property's name, or bindings will not update.
                this.RaisePropertyChanged("NavigationBarItemState");
            }
        }
    }
}
