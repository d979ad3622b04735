/*
 * Navigation event arguments carrying the action to perform, fixed by the constructor.
 */
using Telerik.CommonInstaller.InstallerUIBase.Navigation;

namespace Telerik.CommonInstaller.InstallerUIBase.WebInstallerBase.Navigation
{
	public class NavigationEventArgs : NavigationEventArgsBase
    {
        public NavigationEventArgs(NavigationAction action)
        {
            Action = action;
        }

        public NavigationAction Action
        {
            get;
            private set;
        }
    }
}
