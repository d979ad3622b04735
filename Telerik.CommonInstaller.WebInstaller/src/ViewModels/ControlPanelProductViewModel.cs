/*
 * Product view model for the control panel. It starts checked, and UpdateState switches it between
 * an enabled state and a disabled, read-only state that reports a blocking issue with a fixed
 * message.
 */
namespace Telerik.CommonInstaller.WebInstaller.ViewModels
{
    using Telerik.CommonInstaller.Application.DataModel;
    using Telerik.CommonInstaller.WebInstaller.Controls.ViewModels;

    public class ControlPanelProductViewModel : ProductViewModel
    {
        private const string InstallationBlockingInfo = "Select at least one product";
        private bool hasInstallationBlockingIssues;

        public ControlPanelProductViewModel(ProductVersion product)
            :base(product)
        {
            base.IsChecked = true;
        }

        public void UpdateState(bool enabled)
        {
            this.IsChecked = enabled;
            this.IsReadOnly = !enabled;
            // Disabling records a blocking issue. The explicit notification lets bindings re-read
            // HasInstallationBlockingIssues, because assigning the field does not raise it.
            this.hasInstallationBlockingIssues = !enabled;
            this.RaisePropertyChanged("HasInstallationBlockingIssues");
        }

        protected override string GenerateBlockingIssuesInfo()
        {
            return InstallationBlockingInfo;
        }

        protected override bool CheckHasInstallationBlockingIssues()
        {
            return this.hasInstallationBlockingIssues;
        }
    }
}
