/*
 * Chooses a purchase link by product code: only the exact, case-sensitive code SF4.0 gets the
 * Sitefinity link, and any other code, null included, gets the default.
 */
namespace Telerik.CommonInstaller.Application.Helpers
{
    public static class WebsiteLinkHelper
    {
        public static string GetBuyLink(string productCode)
        {
            switch (productCode)
            {
                case "SF4.0":
                    return TelerikWebsiteLinks.Instance.SitefinityPurchaseUri;
                default:
                    return TelerikWebsiteLinks.Instance.DefaultPurchaseUri;
            }
        }
    }
}
