/*
 * Holds proxy preferences as plain properties: whether to use the system browser settings, the
 * host and port, and optional credentials.
 */
namespace Telerik.CommonInstaller.Application.UserSettings
{
    public class ProxySettings
    {
        public bool UseInternetExplorerSettings { get; set; }

        public string Proxy { get; set; }

        public int? Port { get; set; }

        public bool ProxyRequiresAuthentication { get; set; }

        public string Username { get; set; }

        public string Password { get; set; }
    }
}
