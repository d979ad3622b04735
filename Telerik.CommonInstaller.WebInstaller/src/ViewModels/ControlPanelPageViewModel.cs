/*
 * Lets a wizard page decide whether one control panel install action belongs in a product action
 * list that the caller owns. The flag starts as true, so the constructor adds the action right
 * away. Each later change of the flag adds the action to that same list or removes it, and then
 * raises a change notification. Forward and back navigation are always enabled and go straight to
 * the neighbouring pages passed in.
 */
namespace Telerik.CommonInstaller.WebInstaller.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Telerik.CommonInstaller.Application.Actions;
    using Telerik.CommonInstaller.InstallerUIBase.Navigation;
    using Telerik.CommonInstaller.InstallerUIBase.ViewModels;

    public class ControlPanelPageViewModel : ForwardBackwardNavigationPageViewModel
    {
        private const string DuplicatedInstallActionsErrorMessage = "Control Panel install action is duplicated in the product actions sequence.";

        private readonly InstallActionBase controlPanelInstallAction;
        /// <summary>
        /// This is the caller's list and it is changed in place, so any other code holding the same
        /// reference sees the control panel action appear or disappear.
        /// </summary>
        private readonly IList<InstallActionBase> productActions;

        private bool shouldInstallControlPanel;

        public ControlPanelPageViewModel(
            InstallActionBase controlPanelInstallAction,
            IList<InstallActionBase> productActions,
            NavigationEventArgsBase previousPage,
            NavigationEventArgsBase nextPage,
            string nextStepLabel)
            : base(previousPage, nextPage)
        {
            this.controlPanelInstallAction = controlPanelInstallAction;
            this.productActions = productActions;

            NextStepLabel = nextStepLabel;

            // The field is still false at this point, so this assignment runs the setter, which
            // already adds the action and raises the notification. The explicit update on the next
            // line then finds the action present and leaves the list alone.
            ShouldInstallControlPanel = true;
            this.UpdateProductActions(this.ShouldInstallControlPanel);
        }

        public bool ShouldInstallControlPanel
        {
            get
            {
                return this.shouldInstallControlPanel;
            }

            set
            {
                // Assigning the same value again touches neither the list nor the change
                // notification.
                if (this.shouldInstallControlPanel == value)
                {
                    return;
                }

                this.shouldInstallControlPanel = value;

                this.UpdateProductActions(value);

                this.RaisePropertyChanged("ShouldInstallControlPanel");
            }
        }

        public string NextStepLabel { get; private set; }

        protected override void GoToNextStep(object param)
        {
            this.NavigateToNextStep();
        }

        protected override void NavigateBack(object param)
        {
            this.NavigateToPreviousStep();
        }

        /// <summary>
        /// Returning true keeps the Next command enabled whatever the checkbox state is.
        /// </summary>
        protected override bool GetNavigateToNextStepCanExecuteState()
        {
            return true;
        }

        protected override bool GetNavigateBackCanExecuteState()
        {
            return true;
        }

        private void UpdateProductActions(bool shouldInstallControlPanel)
        {
            if (shouldInstallControlPanel)
            {
                this.AddControlPanelInstallAction();
            }
            else
            {
                this.RemoveControlPanelInstallAction();
            }
        }

        private void AddControlPanelInstallAction()
        {
            // The Contains check stops the action from being appended twice when the list already
            // holds it.
            if (!this.productActions.Contains(this.controlPanelInstallAction))
            {
                this.productActions.Add(this.controlPanelInstallAction);
            }
        }

        private void RemoveControlPanelInstallAction()
        {
            // Entries are counted by reference. With two or more copies, the single Remove below
            // would leave one behind, so the method throws instead. For example, [a, cp, cp]
            // throws, while [a, cp] becomes [a].
            if (this.productActions.Where(ia => (object)ia == (object)this.controlPanelInstallAction).Count() > 1)
            {
                throw new InvalidOperationException(DuplicatedInstallActionsErrorMessage);
            }

            // This removes the first match only. If the action is absent, the list stays
            // unchanged.
            this.productActions.Remove(this.controlPanelInstallAction);
        }
    }
}
