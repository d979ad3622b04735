/*
 * When installation finishes, turns the product actions that succeeded into URLs, opens them in
 * the browser, and then lets the base page navigate on. Successful installs and successful
 * uninstalls are collected separately, and each list feeds its own URL builder call. The base
 * class navigation runs last whether or not any URL was opened.
 */
using System.Collections.Generic;
using System.Linq;
using Telerik.CommonInstaller.Application.Actions;
using Telerik.CommonInstaller.Application.Helpers;
using Telerik.CommonInstaller.Application.Services;
using Telerik.CommonInstaller.InstallerUIBase.Banners;
using Telerik.CommonInstaller.InstallerUIBase.Navigation;
namespace Telerik.CommonInstaller.InstallerUIBase.ViewModels
{
  public abstract class DevToolsInstallersInstallationProgressPageViewModel : InstallationProgressPageViewModelBase
  {
    public DevToolsInstallersInstallationProgressPageViewModel(
      IList<InstallActionBase> productActions,
      InstallationService installationService,
      BannerInfo bannerInfo,
      NavigationEventArgsBase nextStep,
      bool showDownloadProgress)
      : base(productActions, installationService, bannerInfo, nextStep, showDownloadProgress)
    {
    }

    /// <summary>
    /// Each summary is filtered on both its finish state and its type. An action that did not
    /// finish with Success, or that is neither Install nor Uninstall, adds nothing to either URL.
    /// </summary>
    protected override void NavigateToNextStep(InstallationSummary installationSummary)
    {
      var installedProducts = installationSummary.ActionSummaries
        .Where(s => s.FinishState == FinishState.Success)
        .Where(s => s.Type == ActionSummary.ActionType.Install)
        .Select(s => new InstallFinishedUrlBuilder.ProductVersion
                       {
                         ProductCode = s.Product.Code,
                         Version = s.Product.Version,
                         License = s.Product.LicenseType
                       })
        .ToArray();

      // Skipped when nothing was installed. For example, a run with only uninstalls opens only the
      // uninstall URL, and a run with both opens two URLs.
      if (installedProducts.Any())
      {
        var url = InstallFinishedUrlBuilder.BuildOnInstallUrl(installedProducts);
        BrowserService.Instance.TryOpenUrl(url);
      }

      var uninstalledProducts = installationSummary.ActionSummaries
        .Where(s => s.FinishState == FinishState.Success)
        .Where(s => s.Type == ActionSummary.ActionType.Uninstall)
        .Select(s => new InstallFinishedUrlBuilder.ProductVersion
                       {
                         ProductCode = s.Product.Code,
                         Version = s.Product.Version,
                         License = s.Product.LicenseType
                       })
        .ToArray();

      if (uninstalledProducts.Any())
      {
        var url = InstallFinishedUrlBuilder.BuildOnUninstallUrl(uninstalledProducts);
        BrowserService.Instance.TryOpenUrl(url);
      }

      // Called after the browser calls, so the page still advances when both lists are empty.
      base.NavigateToNextStep(installationSummary);
    }
  }
}
