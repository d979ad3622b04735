/*
 * Supplies the control panel product and decides whether to install it. The product is fetched
 * once and cached, but only when the fetch returns non-null, so a null result is fetched again on
 * the next access. GetControlPanelInstallAction returns an install action only when the
 * ShouldInstallControlPanel setting parses as true and the product exists without blocking issues;
 * in every other case it returns null.
 */
using System.Configuration;
using Telerik.CommonInstaller.Application.Actions;
using Telerik.CommonInstaller.Application.DataModel;

namespace Telerik.CommonInstaller.Application.Services
{
    public static class UtilityProductService
    {
        private const string ShouldInstallControlPanelSettingString = "ShouldInstallControlPanel";
        
        private static ProductVersion controlPanelProduct;

        public static ProductVersion ControlPanelProduct
        {
            get
            {
                if (controlPanelProduct == null)
                {
                    controlPanelProduct = ProductService.Instance.GetControlPanel();
                }

                return controlPanelProduct;
            }
        }

        public static InstallActionBase GetControlPanelInstallAction()
        {
            string shouldInstallControlPanel = ConfigurationManager.AppSettings[ShouldInstallControlPanelSettingString];
            bool shouldInstall;
            // A missing or non-boolean setting fails to parse and leads to null.
            if (bool.TryParse(shouldInstallControlPanel, out shouldInstall))
            {
                if (shouldInstall && ControlPanelProduct != null && !ControlPanelProduct.HasInstallationBlockingIssues)
                {
                    // The backing field is used here, but the property checks above have already
                    // filled it.
                    var controlPanelInstallAction = new InstallAction(controlPanelProduct);
                    return controlPanelInstallAction;
                }
            }

            return null;
        }
    }
}
