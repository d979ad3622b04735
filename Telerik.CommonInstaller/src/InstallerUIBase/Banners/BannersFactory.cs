/*
 * Builds one Banner per distinct image file name from a set of product versions. Each banner
 * collects the codes of every version that names that file, and a version naming no files is given
 * the default DevTools names.
 */
namespace Telerik.CommonInstaller.InstallerUIBase.Banners
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using Telerik.CommonInstaller.Application.DataModel;
  using Telerik.CommonInstaller.DataModels;

  public class BannersFactory
  {
    private static readonly string[] DevToolsBannerFileNames = new[] { "DevTools_B1.jpg", "DevTools_B2.jpg" };

    private readonly IEnumerable<ProductVersion> productVersions;
    private readonly string[] defaultBannerFileNames;

    public BannersFactory(IEnumerable<ProductVersion> productVersions)
      : this(productVersions, defaultBannerFileNames: DevToolsBannerFileNames)
    {
    }

    public BannersFactory(IEnumerable<ProductVersion> productVersions, string[] defaultBannerFileNames)
    {
      this.productVersions = productVersions;
      this.defaultBannerFileNames = defaultBannerFileNames;
    }

    public Banner[] Create()
    {
      var result = new List<Banner>();

      foreach (var version in this.productVersions)
      {
        // Empty entries are dropped. For example, version A with "X.jpg;;Y.jpg" and version B with
        // "" give X.jpg for A, Y.jpg for A, and DevTools_B1.jpg and DevTools_B2.jpg for B.
        var bannerFilesNames = version.BannerFileNames.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
        if (bannerFilesNames.Length == 0)
        {
          bannerFilesNames = this.defaultBannerFileNames;
        }

        foreach (var bannerFileName in bannerFilesNames)
        {
          // The comparison is case-sensitive, so "X.jpg" and "x.jpg" become two separate banners.
          var banner = result.FirstOrDefault(b => string.Equals(b.FileName, bannerFileName, StringComparison.InvariantCulture));
          if (banner == null)
          {
            var bannerToAdd = new Banner(bannerFileName, new[] { version.Code });
            result.Add(bannerToAdd);
          }
          else
          {
            banner.Products.Add(version.Code);
          }
        }
      }

      return result.ToArray();
    }
  }
}
