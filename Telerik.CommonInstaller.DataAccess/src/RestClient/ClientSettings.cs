/*
 * Holds the service URLs, token endpoints and client credentials; RestClient reads only ClientId,
 * ClientSecret and the two issuer token endpoints.
 */
namespace Telerik.CommonInstaller.DataAccess.RestClient
{
    public class ClientSettings
    {
        public string DownloadsServicesBaseUrl { get; set; }

        public string TrackingServicesBaseUrl { get; set; }

        public string TelerikIssuerAuthorizeEndpoint { get; set; }

        public string TelerikIssuerTokenEndpoint { get; set; }

        public string FederationIssuerTokenEndpoint { get; set; }

        public string ClientId { get; set; }

        public string ClientSecret { get; set; }
    }
}
