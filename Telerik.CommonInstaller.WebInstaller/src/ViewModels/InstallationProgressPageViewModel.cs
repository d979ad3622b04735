/*
 * The view model for the installation progress step. It passes the product actions, installation
 * service, banner info, next navigation step and download-progress flag straight to the shared
 * base class, and labels itself page 4 with its page name. On cancel, the base class handles the
 * cancellation first.
 */
using System.Collections.Generic;

using Unity;
using Telerik.CommonInstaller.Application.Actions;
using Telerik.CommonInstaller.Application.Services;
using Telerik.CommonInstaller.DataAccess;
using Telerik.CommonInstaller.DataModels;
using Telerik.CommonInstaller.InstallerUIBase.Banners;
using Telerik.CommonInstaller.InstallerUIBase.Navigation;
using Telerik.CommonInstaller.InstallerUIBase.ViewModels;

namespace Telerik.CommonInstaller.WebInstaller.ViewModels
{
    public class InstallationProgressPageViewModel : InstallationProgressPageViewModelBase
    {
        private readonly ProductVersionServiceWrapper trackingService;

        public InstallationProgressPageViewModel(IList<InstallActionBase> productActions, InstallationService installationService, BannerIterationInfo bannerInfo, NavigationEventArgsBase nextStep, bool showDownloadProgress)
            : base(productActions, installationService, bannerInfo, nextStep, showDownloadProgress)
        {
            this.PageName = "InstallationProgressPage";
            this.PageNumber = 4;

            this.trackingService = ProductVersionServiceWrapper.Instance;
        }

        protected override void OnCancel()
        {
            base.OnCancel();
            // The cancellation is then reported with the same page name and number set in the
            // constructor.
            trackingService.LogUserCancelationAsync(this.PageName, PageNumber);
        }
    }
}
