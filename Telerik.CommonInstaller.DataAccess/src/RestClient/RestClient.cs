/*
 * Sends JSON HTTP requests that carry a bearer access token, getting and renewing that token by
 * posting form-encoded grants to a token endpoint. The SetUser overloads exchange an authorization
 * code or a username and password for access and refresh tokens, which are stored in
 * accessTokenResponse. ExecuteRequest packs its arguments into RequestOptions and goes through
 * SafelyExecuteRequest, which fetches a token only when none is held and reissues it once after an
 * HTTP 401. ExecuteCore builds the request through PrepareRequest and wraps failures in
 * RestWebException or ServiceCallException. Token fetches and updates are serialized on syncRoot.
 */
namespace Telerik.CommonInstaller.DataAccess.RestClient
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Text;
    using Newtonsoft.Json;
    using DataModels;
    using Exceptions;
    using Helpers;

    public class RestClient
    {
        /// <summary>
        /// Used only to turn the "clientId:secret" pair into bytes for the Basic authorization
        /// header.
        /// </summary>
        private static readonly Encoding DefaultEncoding = Encoding.GetEncoding("ISO-8859-1");

        private static readonly Encoding UTF8 = Encoding.UTF8;

        private readonly ClientSettings settings;

        private readonly IArchivator archivator;

        /// <summary>
        /// Starts with empty tokens, so the first authenticated request triggers a token fetch;
        /// token methods update its fields in place.
        /// </summary>
        private AccessTokenResponse accessTokenResponse;

        public RestClient(ClientSettings settings)
            : this(settings, new GZip())
        {
        }

        /// <summary>
        /// The archivator is used only for requests whose ShouldArchiveRequestBody is set; the
        /// one-argument constructor supplies GZip.
        /// </summary>
        public RestClient(ClientSettings settings, IArchivator archivator)
        {
            this.settings = settings;
            this.archivator = archivator;

            accessTokenResponse = new AccessTokenResponse();
        }

        /// <summary>
        /// Taken by both SetUser overloads and GetAccessToken; SetUserAccessToken and
        /// GetUserAccessToken read or swap the reference without it.
        /// </summary>
        private readonly object syncRoot = new object();

        /// <summary>
        /// A non-empty provider only switches the token URL to FederationIssuerTokenEndpoint; its
        /// value is not sent.
        /// </summary>
        public void SetUser(string authorizationCode, string redirectUri, string provider)
        {
            var requestPayload =
                $"grant_type=authorization_code&code={Uri.EscapeDataString(authorizationCode)}&redirect_uri={Uri.EscapeDataString(redirectUri)}";

            lock (syncRoot)
            { 
                var accessToken = this.GetAccessTokenCore(requestPayload, provider);
                // Only the two token strings are copied into the held object, so a reference
                // obtained earlier from GetUserAccessToken sees the new values.
                accessTokenResponse.AccessToken = accessToken.AccessToken;
                accessTokenResponse.RefreshToken = accessToken.RefreshToken;
            }
        }

        /// <summary>
        /// Always posts the password grant to TelerikIssuerTokenEndpoint.
        /// </summary>
        public void SetUser(string username, string password)
        {
            var requestPayload =
                $"grant_type=password&username={Uri.EscapeDataString(username)}&password={Uri.EscapeDataString(password)}";

            lock (syncRoot)
            { 
                var accessToken = this.GetAccessTokenCore(requestPayload, null);
                accessTokenResponse.AccessToken = accessToken.AccessToken;
                accessTokenResponse.RefreshToken = accessToken.RefreshToken;
            }
        }

        public void SetUserAccessToken(AccessTokenResponse accessToken)
        {
            // Later refreshes write their new access token into this caller-supplied instance.
            this.accessTokenResponse = accessToken;
        }

        public AccessTokenResponse GetUserAccessToken()
        {
            return this.accessTokenResponse;
        }

        /// <summary>
        /// The token returned by a successful refresh is discarded, not stored; false is returned
        /// only for a caught WebException whose response has status 400.
        /// </summary>
        public bool CheckIsRefreshTokenValid(string refreshToken)
        {
            try
            {
                this.GetAccessToken(refreshToken);
                return true;
            }
            catch (WebException e)
            {
                var httpResponse = e.Response as HttpWebResponse;
                if (httpResponse != null && httpResponse.StatusCode == HttpStatusCode.BadRequest)
                {
                    return false;
                }

                throw;
            }
        }

        public string ExecuteRequest(string url, string method, out WebHeaderCollection responseHeaders,
            string requestBody = null, bool skipAuthentication = false, bool shouldArchiveRequestBody = false)
        {
            // A null or empty body becomes a zero-length array, so PrepareRequest opens no request
            // stream.
            RequestOptions options = new RequestOptions
            {
                Url = url,
                Method = method,
                RequestBody = string.IsNullOrEmpty(requestBody) ? new byte[] { } : UTF8.GetBytes(requestBody),
                ShouldArchiveRequestBody = shouldArchiveRequestBody
            };

            // The callback just returns the raw response body text.
            return this.SafelyExecuteRequest((request, response, responseBody) => responseBody, options,
                out responseHeaders, skipAuthentication);
        }

        private T SafelyExecuteRequest<T>(Func<HttpWebRequest, HttpWebResponse, string, T> action,
            RequestOptions options, out WebHeaderCollection responseHeaders, bool skipAuthentication = false)
        {
            // Skipping authentication sends no Authorization header and fetches no token.
            if (skipAuthentication)
            {
                return this.ExecuteCore(action, options, null, out responseHeaders);
            }

            try
            {
                var token = this.GetAccessToken(false);

                return this.ExecuteCore(action, options, token, out responseHeaders);
            }
            catch (WebException e)
            {
                // Only a caught WebException with status 401 leads to a forced reissue and one
                // retry; a failure of the retry propagates.
                var httpResponse = e.Response as HttpWebResponse;
                if (httpResponse != null && httpResponse.StatusCode == HttpStatusCode.Unauthorized)
                {
                    var token = this.GetAccessToken(true);

                    return this.ExecuteCore(action, options, token, out responseHeaders);
                }

                throw;
            }
        }

        /// <summary>
        /// The callback runs while the response is still open, before the using blocks dispose it.
        /// </summary>
        private T ExecuteCore<T>(Func<HttpWebRequest, HttpWebResponse, string, T> action, RequestOptions options,
            string token, out WebHeaderCollection responseHeaders)
        {
            try
            {
                var request = PrepareRequest(options, token);

                using (var response = (HttpWebResponse)request.GetResponse())
                using (var stream = response.GetResponseStream())
                using (var streamReader = new StreamReader(stream))
                {
                    responseHeaders = response.Headers;
                    var responseBody = streamReader.ReadToEnd();

                    return action(request, response, responseBody);
                }
            }
            catch (WebException e)
            {
                // Any other exception, including one thrown by the callback, becomes a
                // ServiceCallException carrying the URL.
                throw new RestWebException(options.Url, e);
            }
            catch (Exception e)
            {
                throw new ServiceCallException(options.Url, e);
            }
        }

        private HttpWebRequest PrepareRequest(RequestOptions options, string token)
        {
            var request = (HttpWebRequest)WebRequest.Create(options.Url);

            // The body is sent without waiting for a 100-Continue reply, and redirects are not
            // followed.
            request.ServicePoint.Expect100Continue = false;
            request.Accept = "application/json";
            request.PreAuthenticate = true;
            request.AllowAutoRedirect = false;

            if (!string.IsNullOrEmpty(token))
            {
                request.Headers[HttpRequestHeader.Authorization] = "Bearer " + token;
            }

            // Compression replaces RequestBody on the options object and marks the request with
            // Content-Encoding gzip.
            if (options.ShouldArchiveRequestBody)
            {
                request.Headers[HttpRequestHeader.ContentEncoding] = "gzip";
                options.RequestBody = this.archivator.Compress(options.RequestBody);
            }

            request.Headers[HttpRequestHeader.AcceptEncoding] = "gzip,deflate";
            request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;

            request.Method = options.Method;
            // Compared case-insensitively, so "post" or "DELETE" get a JSON content type while
            // "Get" and "HEAD" do not.
            if (!new[] { "get", "head" }.Contains(options.Method, StringComparer.InvariantCultureIgnoreCase))
            {
                request.ContentType = "application/json";
            }

            // The request stream is opened only when there are bytes to write.
            if (options.RequestBody.Length != 0)
            {
                using (Stream requestStream = request.GetRequestStream())
                {
                    requestStream.Write(options.RequestBody, 0, options.RequestBody.Length);
                }
            }

            return request;
        }

        private string GetAccessToken(bool reissue)
        {
            // Checked once outside the lock so a held token needs no locking, and again inside so
            // threads that waited do not fetch again; reissue forces a refresh either way.
            if (string.IsNullOrEmpty(this.accessTokenResponse.AccessToken) || reissue)
            {
                lock (this.syncRoot)
                { 
                    if (string.IsNullOrEmpty(this.accessTokenResponse.AccessToken) || reissue)
                    { 
                        this.RefreshAccessToken(this.accessTokenResponse.RefreshToken);
                    }
                }
            }

            return this.accessTokenResponse.AccessToken;
        }

        private void RefreshAccessToken(string refreshToken)
        {
            // Without a refresh token the client-credentials grant is used and only the access
            // token is stored, so later refreshes also take this path.
            if (string.IsNullOrEmpty(refreshToken))
            {
                var clientToken = this.GetAccessTokenCore("grant_type=client_credentials", null);
                this.accessTokenResponse.AccessToken = clientToken.AccessToken;
                return;
            }

            // Only the new access token is kept; any refresh token in the response is not stored.
            var accessToken = this.GetAccessToken(refreshToken);
            this.accessTokenResponse.AccessToken = accessToken.AccessToken;
        }

        private AccessTokenResponse GetAccessToken(string refreshToken)
        {
            // The refresh token is escaped so characters such as "+" or "=" survive form encoding.
            var requestPayload = string.Format(
                "grant_type=refresh_token&refresh_token={0}",
                Uri.EscapeDataString(refreshToken));

            var accessToken = this.GetAccessTokenCore(requestPayload, null);

            return accessToken;
        }

        /// <summary>
        /// Posts the form payload with Basic client authentication and deserializes the JSON reply
        /// into AccessTokenResponse.
        /// </summary>
        private AccessTokenResponse GetAccessTokenCore(string requestPayload, string provider)
        {
            var clientId = this.settings.ClientId;
            var clientSecret = this.settings.ClientSecret;
            var url = string.IsNullOrEmpty(provider) ? this.settings.TelerikIssuerTokenEndpoint : this.settings.FederationIssuerTokenEndpoint;
            var request = (HttpWebRequest)WebRequest.Create(url);

            // The client id is escaped but the secret is not: id "a b" with secret "s" becomes
            // "a%20b:s" before Base64 encoding.
            string auth = Uri.EscapeDataString(clientId) + ":" + clientSecret;
            auth = Convert.ToBase64String(DefaultEncoding.GetBytes(auth));

            request.Headers[HttpRequestHeader.Authorization] = "Basic " + auth;

            request.ServicePoint.Expect100Continue = false;
            request.Accept = "application/json";
            request.ContentType = "application/x-www-form-urlencoded";

            request.Headers[HttpRequestHeader.AcceptEncoding] = "gzip,deflate";
            request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;

            request.Method = "POST";
            request.PreAuthenticate = true;

            try
            {
                // Disposing the writer flushes the payload and closes the request stream, which
                // must happen before GetResponse is called.
                using (Stream requestStream = request.GetRequestStream())
                using (StreamWriter sw = new StreamWriter(requestStream))
                {
                    sw.Write(requestPayload);
                }

                using (var response = (HttpWebResponse)request.GetResponse())
                using (var stream = response.GetResponseStream())
                using (var streamReader = new StreamReader(stream))
                {
                    var responseBody = streamReader.ReadToEnd();

                    return JsonConvert.DeserializeObject<AccessTokenResponse>(responseBody);
                }
            }
            catch (WebException e)
            {
                // Token failures are wrapped with the token endpoint URL, not the URL of the
                // request that needed the token.
                throw new RestWebException(url, e);
            }
            catch (Exception e)
            {
                throw new ServiceCallException(url, e);
            }
        }
    }
}
