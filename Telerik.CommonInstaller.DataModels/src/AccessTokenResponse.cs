using Newtonsoft.Json;

namespace Telerik.CommonInstaller.DataModels
{
    /// <summary>
    /// The token issuer's answer (OAuth 2.0 names), also kept for remembered sign-ins.
    /// </summary>
    public class AccessTokenResponse
    {
        [JsonProperty("access_token")]
        public string AccessToken { get; set; }

        [JsonProperty("refresh_token")]
        public string RefreshToken { get; set; }
    }
}
