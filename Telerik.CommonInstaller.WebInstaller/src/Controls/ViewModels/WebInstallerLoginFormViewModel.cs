/*
 * Extends the login form view model with a command for resending an activation email and a flag
 * marking that the entered email still awaits activation. The flag is set from outside this class
 * and is cleared whenever the email field's Value changes, so the pending-activation notice does
 * not outlive an edit of the address.
 */
namespace Telerik.CommonInstaller.WebInstaller.Controls.ViewModels
{
    using System.ComponentModel;
    using System.Windows.Input;

    using Telerik.CommonInstaller.InstallerUIBase.ViewModels;

    public class WebInstallerLoginFormViewModel : LoginFormViewModel
    {
        private bool emailHasPendingActivation;

        public WebInstallerLoginFormViewModel(ICommand resendActivationEmailCommand)
            : base(true)
        {
            this.ResendActivationEmailCommand = resendActivationEmailCommand;

            this.EmailField.PropertyChanged += this.OnEmailValueChanged;
        }

        public ICommand ResendActivationEmailCommand { get; private set; }

        public bool EmailHasPendingActivation
        {
            get
            {
                return this.emailHasPendingActivation;
            }

            set
            {
                this.emailHasPendingActivation = value;
                this.RaisePropertyChanged("EmailHasPendingActivation");
            }
        }

        private void OnEmailValueChanged(object sender, PropertyChangedEventArgs args)
        {
            // Other property notifications from the email field are ignored; only a change of its
            // Value should clear the flag.
            if (args.PropertyName != "Value")
            {
                return;
            }

            // Reset the flag when contents in the mail textbox change.
            this.EmailHasPendingActivation = false;
        }
    }
}
