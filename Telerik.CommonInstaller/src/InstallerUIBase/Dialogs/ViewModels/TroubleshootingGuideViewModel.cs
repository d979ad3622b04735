/*
 * Presents one troubleshooting entry: product name, version and license, an error overview, a
 * suggested solution and a command that opens the related error log. The constructor copies these
 * values from the guide once. The log path is found only when the guide is the
 * product-installation log type, and otherwise an empty path is handed to the command.
 */
using System.Windows.Input;
using Telerik.CommonInstaller.Application.ErrorReports.ProductInstallation;
using Telerik.CommonInstaller.InstallerUIBase.Dialogs.Helpers;
using Telerik.CommonInstaller.InstallerUIBase.ViewModels;

namespace Telerik.CommonInstaller.InstallerUIBase.Dialogs.ViewModels
{
    public class TroubleshootingGuideViewModel : ViewModelBase
    {
        public TroubleshootingGuideViewModel()
        {
        }

        public TroubleshootingGuideViewModel(IErrorTroubleshootingGuide troubleshootingGuide)
        {
            this.ProductName = troubleshootingGuide.ProductInfo.ProductName;
            // Both version and license must be non-empty; if either is null or empty, the view is
            // told there is no version and license information to show.
            this.HasVersionAndLicenseInfo = !string.IsNullOrEmpty(troubleshootingGuide.ProductInfo.ProductVersion) &&
                                            !string.IsNullOrEmpty(troubleshootingGuide.ProductInfo.ProductLicense);
            this.ProductVersion = troubleshootingGuide.ProductInfo.ProductVersion;
            this.ProductLicense = troubleshootingGuide.ProductInfo.ProductLicense;
            this.ErrorOverview = troubleshootingGuide.ErrorOverview;
            this.Solution = troubleshootingGuide.Solution;
            string errorLogPath = this.GetErrorLogLocation(troubleshootingGuide);
            this.OpenErrorLogCommand = new OpenErrorLogCommand(errorLogPath);
        }

        public string ProductName { get; set; }

        public bool HasVersionAndLicenseInfo { get; private set; }

        public string ProductVersion { get; set; }

        public string ProductLicense { get; set; }

        public string Solution { get; set; }

        public string ErrorOverview { get; set; }

        public ICommand OpenErrorLogCommand { get; private set; }

        /// <summary>
        /// Uses an "as" cast, so any other guide type, or null, returns an empty string instead of
        /// throwing.
        /// </summary>
        private string GetErrorLogLocation(IErrorTroubleshootingGuide errorReport)
        {
            var guide = errorReport as ProductInstallationLogErrorInfo;
            if (guide == null)
            {
                return string.Empty;
            }

            return guide.LogFilePath;
        }
    }
}
