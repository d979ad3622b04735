/*
 * Carries an authorization code together with its redirect URI and provider.
 */
namespace Telerik.CommonInstaller.WebInstaller
{
    public class AuthorizationState
    {
        public string AuthorizationCode { get; set; }
        public string RedirectUri { get; set; }
        public string Provider { get; set; }
    }
}
