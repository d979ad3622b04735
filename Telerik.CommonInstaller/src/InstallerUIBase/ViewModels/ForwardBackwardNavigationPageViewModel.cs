/*
 * Base for pages with forward and back commands. The constructor stores the previous and next
 * navigation arguments and builds both commands. Going back raises Navigated with the previous
 * arguments, and the forward command calls the derived GoToNextStep. Derived classes decide when
 * each command is enabled and call UpdateCommandStates to apply that; MainDispatcher and
 * DialogService arrive later through Setup.
 */
using System;
using System.Windows;
using Unity;
using Telerik.CommonInstaller.InstallerUIBase.Dialogs.Interfaces;

namespace Telerik.CommonInstaller.InstallerUIBase.ViewModels
{
    public abstract class ForwardBackwardNavigationPageViewModel : Navigation.NavigationPageViewModel
    {
        protected IInstallerDialogService DialogService
        {
            get;
            set;
        }

        protected System.Windows.Threading.Dispatcher MainDispatcher
        {
            get;
            set;
        }

        #region Setup

        /// <summary>
        /// Unity calls this method when it builds the view model after construction, so neither
        /// property is set during the constructor.
        /// </summary>
        [InjectionMethod]
        public void Setup(System.Windows.Threading.Dispatcher mainDispatcher, IInstallerDialogService dialogService)
        {
            MainDispatcher = mainDispatcher;
            DialogService = dialogService;
        }

        #endregion


        #region Public members

        private Helpers.DelegateCommand navigateBack;
        private Helpers.DelegateCommand navigateToNextStep;

        private Navigation.NavigationEventArgsBase nextStep;
        private Navigation.NavigationEventArgsBase previousStep;

        private bool busy;

        protected abstract void GoToNextStep(object param);

        protected abstract void NavigateBack(object param);

        protected abstract bool GetNavigateToNextStepCanExecuteState();

        protected abstract bool GetNavigateBackCanExecuteState();

        public ForwardBackwardNavigationPageViewModel(Navigation.NavigationEventArgsBase previousPage, Navigation.NavigationEventArgsBase nextPage)
            : base()
        {
            Initialize(previousPage, nextPage);
        }

        protected void Initialize(Navigation.NavigationEventArgsBase previousPage, Navigation.NavigationEventArgsBase nextPage)
        {
            previousStep = previousPage;
            nextStep = nextPage;

            // The back command calls NavigateToPreviousStep directly, while the forward command
            // goes through the abstract GoToNextStep with the command parameter.
            navigateBack = new Helpers.DelegateCommand(new Action(NavigateToPreviousStep));
            navigateToNextStep = new Helpers.DelegateCommand(new Action<object>(GoToNextStep));

            // Runs inside the base constructor, so a derived override sees its own fields still at
            // their defaults; only the forward command's state is set here.
            navigateToNextStep.CanExecute = GetNavigateToNextStepCanExecuteState();
        }

        public System.Windows.Input.ICommand GoToNextStepCommand
        {
            get { return navigateToNextStep; }
        }

        public System.Windows.Input.ICommand NavigateBackCommand
        {
            get { return navigateBack; }
        }

        /// <summary>
        /// Changing Busy does not refresh the commands on its own; callers follow it with
        /// UpdateCommandStates.
        /// </summary>
        public bool Busy
        {
            get
            {
                return busy;
            }
            set
            {
                if (busy == value) { return; }
                busy = value;
                this.RaisePropertyChanged("Busy");
            }
        }
        #endregion

        /// <summary>
        /// After construction, this is the only place where command states are recomputed from the
        /// derived checks.
        /// </summary>
        protected virtual void UpdateCommandStates()
        {
            navigateToNextStep.CanExecute = GetNavigateToNextStepCanExecuteState();
            navigateBack.CanExecute = GetNavigateBackCanExecuteState();
        }

        protected virtual void NavigateToPreviousStep()
        {
            // Raises Navigated with the arguments given at construction for the previous page, or
            // for the next page below.
            Navigate(previousStep);
        }

        protected virtual void NavigateToNextStep()
        {
            Navigate(nextStep);
        }
    }
}
