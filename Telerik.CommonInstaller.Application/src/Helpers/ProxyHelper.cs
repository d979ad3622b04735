/*
 * Builds WebProxy objects from user settings, then sets either such a proxy or the system proxy as
 * WebRequest.DefaultWebProxy, which later requests using the default proxy pick up.
 */
using System.Net;
using System.Security.Principal;

namespace Telerik.CommonInstaller.Application.Helpers
{
	public class ProxyHelper
	{
		public static WebProxy CreateWebProxy(string proxy, int port, bool proxyAuthenticationRequired, string username, string password)
		{
			WebProxy webProxy = new WebProxy(proxy, port);

			if (proxyAuthenticationRequired)
			{
				//this part allows authentication with alternate credentials (C# style)
				if (username.IndexOf('\\') == -1)
				{
					webProxy.Credentials = new NetworkCredential(username, password);
				}
				else
				{
					// A name with a backslash is split at the first one, so CORP\admin gives
					// domain CORP and user admin; a name without a backslash carries no domain.
					string domain = username.Substring(0, username.IndexOf('\\'));
					string user = username.Substring(username.IndexOf('\\') + 1);

					webProxy.Credentials = new NetworkCredential(user, password, domain);
				}
			}

			return webProxy;
		}

		public static void SetDefaultWebProxy(string proxy, int port, bool proxyAuthenticationRequired, string username, string password)
		{
			WebProxy webProxy = CreateWebProxy(proxy, port, proxyAuthenticationRequired, username, password);
			WebRequest.DefaultWebProxy = webProxy;
		}

		public static void SetSystemWebProxy()
		{
			WebRequest.DefaultWebProxy = WebRequest.GetSystemWebProxy();
		}
	}
}
