/*
 * Base for configuration pages that check their input off the UI thread before moving forward.
 * Going forward marks the page busy and runs CheckShouldNavigateToNextPage on a background thread.
 * Back on the main dispatcher, it clears busy and, if the check passed, calls UpdateFields and
 * then navigates. Both navigation commands stay disabled while the page is busy or a navigation is
 * pending.
 */
namespace Telerik.CommonInstaller.InstallerUIBase.ViewModels
{
    using System;
    using System.Windows;
    using Telerik.CommonInstaller.InstallerUIBase.Helpers;

    public abstract class ConfigurationPageViewModelBase : ForwardBackwardNavigationPageViewModel
    {
        private bool shouldHideBottomBar;

        public ConfigurationPageViewModelBase(Navigation.NavigationEventArgsBase previousPage, Navigation.NavigationEventArgsBase nextPage)
            : base(previousPage, nextPage)
        {

        }

        public bool IsBottomBarExpanded
        {
            get { return !this.ShouldHideBottomBar; }
        }

        public bool ShouldHideBottomBar
        {
            get { return this.shouldHideBottomBar; }
            set
            {
                if (this.shouldHideBottomBar == value)
                {
                    return;
                }

                this.shouldHideBottomBar = value;
                // IsBottomBarExpanded is derived from this value, so it is notified as well.
                this.RaisePropertyChanged("IsBottomBarExpanded");
                this.RaisePropertyChanged("ShouldHideBottomBar");
            }
        }

        protected bool NavigationPending { get; private set; }

        /// <summary>
        /// Stores the flag and immediately re-evaluates both commands, so a pending navigation
        /// disables them.
        /// </summary>
        public override void SetNavigationPending(bool navigationPending)
        {
            base.SetNavigationPending(navigationPending);

            NavigationPending = navigationPending;
            UpdateCommandStates();
        }

        /// <summary>
        /// Reads Busy and NavigationPending, so UpdateCommandStates must run after either one
        /// changes; SetBusyState and SetNavigationPending do that.
        /// </summary>
        protected override bool GetNavigateToNextStepCanExecuteState()
        {
            return !Busy && !NavigationPending;
        }

        protected override bool GetNavigateBackCanExecuteState()
        {
            return !Busy && !NavigationPending;
        }

        protected abstract bool CheckShouldNavigateToNextPage();

        protected override void GoToNextStep(object param)
        {
            Func<bool> validationCheck = () => 
            {
                return CheckShouldNavigateToNextPage();
            };

            AsyncCallback callback = (ar) =>
                {
                    // MainDispatcher must have been supplied by Setup before the first forward
                    // step; the busy reset, UpdateFields and the navigation all run on that
                    // dispatcher.
                    MainDispatcher.Invoke(new Action(() =>
                    {
                        // Reset busy state
                        SetBusyState(false);

                        // EndInvoke returns the check's result and rethrows any exception the
                        // check raised; busy has already been cleared by then.
                        if (validationCheck.EndInvoke(ar))
                        {
                            UpdateFields();
                            NavigateToNextStep();
                        }
                    }), new object[0]);
                };

            SetBusyState(true);
            // The check runs on a thread-pool thread through the delegate's asynchronous invoke,
            // so CheckShouldNavigateToNextPage must not touch WPF objects owned by the UI thread.
            validationCheck.BeginInvoke(callback, null);
        }

        protected override void NavigateBack(object param)
        {
            NavigateToPreviousStep();
        }

        /*
         * all outgoing data for later use in the installer
         * should be updated here so the backand can get the state of this
         * page and proceed with the installation.
         * 
         * If any configuration for the installer is required, it should also be
         * set here.
         */
        protected abstract void UpdateFields();

        /// <summary>
        /// Pairs the Busy change with a command refresh, since the Busy setter alone does not
        /// update command states.
        /// </summary>
        private void SetBusyState(bool isBusy)
        {
            this.Busy = isBusy;
            UpdateCommandStates();
        }
    }
}
