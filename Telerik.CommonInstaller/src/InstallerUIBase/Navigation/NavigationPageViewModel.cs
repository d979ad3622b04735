/*
 * Base view model for installer pages. It carries a page name and number, and lets a page announce
 * navigation or ask for the window to be minimized through two events.
 */
using System;

namespace Telerik.CommonInstaller.InstallerUIBase.Navigation
{
    public class NavigationPageViewModel : ViewModels.ViewModelBase
    {
        public NavigationPageViewModel()
        {
            PageName = "UnknownPage";
            PageNumber = 0;
        }
        
        /// <summary>
        /// Navigated is raised only through Navigate and MinimizeRequested only through
        /// RequestMinimize; both do nothing when no handler is attached.
        /// </summary>
        public virtual event EventHandler<NavigationEventArgsBase> Navigated;
        public event EventHandler MinimizeRequested;

        #region Public Members

        public virtual string PageName { get; protected set; }
        public int PageNumber { get; protected set; }

        public void RequestMinimize()
        {
            if (MinimizeRequested != null)
            {
                MinimizeRequested(this, new EventArgs());
            }
        }
        
        /// <summary>
        /// OnNavigated and SetNavigationPending are empty hooks here;
        /// ConfigurationPageViewModelBase overrides SetNavigationPending.
        /// </summary>
        public virtual void OnNavigated()
        { }

        public virtual void SetNavigationPending(bool navigationPending)
        { }

        protected virtual void Navigate(NavigationEventArgsBase eventArgs)
        {
            if (this.Navigated != null)
            {
                Navigated(this, eventArgs);
            }
        }

        #endregion
    }
}
