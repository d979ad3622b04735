/*
 * Holds a set of banner image sources together with a fixed rotation interval of 20000, which,
 * read as milliseconds the way BannerIterator reads its interval, is 20 seconds.
 */
namespace Telerik.CommonInstaller.InstallerUIBase.Banners
{
  using System.Collections.Generic;
  using Telerik.CommonInstaller.Application.DataModel;
  using Telerik.CommonInstaller.DataModels;

  public class BannerIterationInfo
  {
    private const int DefaultIterationInterval = 20000;

    public BannerIterationInfo(IEnumerable<string> bannerImageSources)
    {
      this.BannerImageSources = bannerImageSources;
    }

    public IEnumerable<string> BannerImageSources { get; private set; }

    public int IterationInterval
    {
      get
      {
        return DefaultIterationInterval;
      }
    }
  }
}
