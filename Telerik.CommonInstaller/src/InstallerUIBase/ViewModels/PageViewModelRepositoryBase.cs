/*
 * Base for repositories that hand out navigation page view models by type, with or without an
 * argument. Derived repositories also get a helper that builds banner rotation info for a set of
 * product versions.
 */
using System.Collections.Generic;
using System.Linq;
using Telerik.CommonInstaller.Application.DataModel;
using Telerik.CommonInstaller.DataModels;
using Telerik.CommonInstaller.InstallerUIBase.Banners;
using Telerik.CommonInstaller.InstallerUIBase.Navigation;

namespace Telerik.CommonInstaller.InstallerUIBase.ViewModels
{
    public abstract class PageViewModelRepositoryBase
    {
        public abstract T GetViewModel<T>() where T : NavigationPageViewModel;
        public abstract T GetViewModel<T>(object argument) where T : NavigationPageViewModel;

        /// <summary>
        /// Builds banners from the versions, then looks up their image sources by the same
        /// versions' codes. The info it returns has the shape InstallationProgressPageViewModelBase
        /// takes for its banner iterator.
        /// </summary>
        protected BannerIterationInfo GetBannerIterationInfo(IEnumerable<ProductVersion> productVersions)
        {
            var bannersFactory = new BannersFactory(productVersions);
            var banners = bannersFactory.Create();
            var bannerSourcesRetriever = new BannerSourcesRetriever(banners);

            var productCodes = productVersions.Select(pv => pv.Code);
            var bannerImageSources = bannerSourcesRetriever.GetBannerImageSources(productCodes);

            var iterationInfo = new BannerIterationInfo(bannerImageSources);

            return iterationInfo;
        }
    }
}
