/*
 * Turns the banners tied to a set of product codes into image source URIs. It keeps only those
 * that can be opened from the application's site of origin and falls back to one embedded generic
 * banner when none remain or when anything throws. Failures are reported as handled errors in the
 * background, and the generic banner is returned in their place.
 */
namespace Telerik.CommonInstaller.InstallerUIBase.Banners
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using Telerik.CommonInstaller.DataAccess.Helpers;
  using Telerik.CommonInstaller.DataModels;

  public class BannerSourcesRetriever
  {
    /// <summary>
    /// Resolves a banner file name under Resources/ProductBanners relative to the location the
    /// application was launched from.
    /// </summary>
    private const string BannerSourceFormatString = "pack://siteoforigin:,,,/Resources/ProductBanners/{0}";

    private static readonly string[] GenericBannerImageSources = new[] { "/Telerik.CommonInstaller.InstallerUIBase;component/Images/GenericBanner.jpg" };

    private readonly IEnumerable<Banner> banners;
    private readonly HandledErrorMetricsReporter handledErrorsReporter;
    private readonly ResourceExistanceChecker resourceExistanceChecker;

    public BannerSourcesRetriever(IEnumerable<Banner> banners)
      : this(banners, new HandledErrorMetricsReporter(), new ResourceExistanceChecker())
    {
    }

    public BannerSourcesRetriever(IEnumerable<Banner> banners, HandledErrorMetricsReporter handledErrorsReporter, ResourceExistanceChecker resourceExistanceChecker)
    {
      this.banners = banners;
      this.handledErrorsReporter = handledErrorsReporter;
      this.resourceExistanceChecker = resourceExistanceChecker;
    }

    public IEnumerable<string> GetBannerImageSources(IEnumerable<string> productCodes)
    {
      try
      {
        var banners = this.GetBanners(productCodes);

        // The query is lazy: Any evaluates it here, and every later enumeration of the returned
        // sequence runs the existence checks again.
        var bannerSources = banners.Select(b => string.Format(BannerSourceFormatString, b.FileName))
                                   .Where(b => this.resourceExistanceChecker.Exists(b));
        if (!bannerSources.Any())
        {
          bannerSources = GenericBannerImageSources;
        }

        return bannerSources;
      }
      catch (Exception e)
      {
        this.handledErrorsReporter.ReportAsync(e, "BannerRetrievingError");
        return GenericBannerImageSources;
      }
    }

    private IEnumerable<Banner> GetBanners(IEnumerable<string> productCodes)
    {
      var result = new List<Banner>();

      foreach (var productCode in productCodes)
      {
        // Product codes match case-insensitively. A banner listing several of the requested codes
        // is added once per code, and Distinct at the end collapses those repeats.
        var bannersAdd = this.banners.Where(b => b.Products.Any(pc => pc.Equals(productCode, StringComparison.InvariantCultureIgnoreCase)));
        result.AddRange(bannersAdd);
      }

      return result.Distinct();
    }
  }
}
