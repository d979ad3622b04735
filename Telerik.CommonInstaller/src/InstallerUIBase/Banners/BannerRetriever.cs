/*
 * Builds the banner set for the installer UI from an XML file next to the executing assembly.
 * GetBannerInfo loads the document once and passes it to GetBanners for image sources and to
 * GetIterationIterval for the interval. Any exception from loading or parsing is logged and
 * replaced by one packaged default banner with a 20000 interval. Banner file names become
 * site-of-origin pack URIs under Resources/ProductBanners.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Telerik.CommonInstaller.Logging;

namespace Telerik.CommonInstaller.InstallerUIBase.Banners
{
    public static class BannerRetriever
    {
        private const string DefaultBannerImageSource = "/Telerik.CommonInstaller.InstallerUIBase;component/Images/DefaultBanner.jpg";
        private const int DefaultIterationInterval = 20000;
        private const string BannersXmlPathFormatString = "Banners xml path: {0}";
        private static readonly string ProductBannersXmlSubPath = @"Resources\ProductBanners.xml";
        private static readonly string BannerImageSourceFormatString = "pack://siteoforigin:,,,/Resources/ProductBanners/{0}";

        private static readonly LoggingService logger = new LoggingService();

        public static BannerInfo GetBannerInfo(IList<string> productCodes)
        {
            string assemblyPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().CodeBase);
            string bannersXmlPath = Path.Combine(assemblyPath, ProductBannersXmlSubPath);

            try
            {
                XDocument xdoc = XDocument.Load(bannersXmlPath);
                var banners = GetBanners(xdoc, productCodes);
                var iterationInterval = GetIterationIterval(xdoc);
                return new BannerInfo(banners, iterationInterval);

            }
            catch (Exception ex)
            {
                // Logging the resolved path first shows which file was tried before the exception
                // text.
                logger.LogMessage(string.Format(BannersXmlPathFormatString, bannersXmlPath));
                logger.LogError(ex.ToString());
                return GetDefaultBannerInfo();
            }
        }

        private static BannerInfo GetDefaultBannerInfo()
        {

            return new BannerInfo(new List<string>() { DefaultBannerImageSource }, DefaultIterationInterval);

        }

        private static List<string> GetBanners(XDocument xdoc, IList<string> productCodes)
        {
            List<string> banners = new List<string>();

            List<string> bannerNames = new List<string>();

            foreach (string productCode in productCodes)
            {
                // A Product element without a ProductCode attribute throws here, which makes
                // GetBannerInfo fall back to the default banner.
                var productBanners = xdoc.Element("ProductBanners")
                                         .Elements("Product")
                                         .Where(a => a.Attribute("ProductCode").Value == productCode)
                                         .Elements("Banner");


                foreach (var productBanner in productBanners)
                {
                    string fileName = productBanner.Attribute("FileName").Value;
                    // Duplicates are dropped by file name and first-seen order is kept: if codes A
                    // and then B both list x.jpg, x.jpg appears once, in A's position.
                    if (!bannerNames.Contains(fileName))
                    {
                        bannerNames.Add(fileName);
                        banners.Add(string.Format(BannerImageSourceFormatString, fileName));
                    }
                }
            }

            // When no requested code matched, every distinct banner in the file is used instead. A
            // file with no Banner elements at all still yields an empty list, not the default.
            if (banners.Count == 0)
            {
                var uniqueBanners = xdoc.Element("ProductBanners")
                            .Elements("Product")
                            .Elements("Banner")
                            .Select(e => e.Attribute("FileName").Value)
                            .Distinct();

                foreach (string bannerName in uniqueBanners)
                {
                    banners.Add(string.Format(BannerImageSourceFormatString, bannerName));
                }
            }

            return banners;
        }

        private static int GetIterationIterval(XDocument xdoc)
        {
            // The attribute name is read exactly as spelled. If it is missing or not an integer,
            // the exception discards the banners too and the default info is returned.
            string iterationIntervalStr = xdoc.Element("ProductBanners").Attribute("IterationIterval").Value;

            var iterationInterval = int.Parse(iterationIntervalStr);
            return iterationInterval;
        }

    }
}
