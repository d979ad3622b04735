/*
 * A registration form view model that passes true to its base constructor and overrides
 * UpdateError with an empty body.
 */
namespace Telerik.CommonInstaller.WebInstaller.Controls.ViewModels
{
    using Telerik.CommonInstaller.InstallerUIBase.ViewModels;

    internal class WebInstallerRegistrationFormViewModel : RegistrationFormViewModel
    {
        public WebInstallerRegistrationFormViewModel()
                : base(true)
        {
        }

        protected override void UpdateError()
        {
        }
    }
}
