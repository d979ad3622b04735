// Stand-in for the vendor's REST services (downloads runtime API, token issuer, tracking and
// metrics), its configuration files and its installer file storage, over HttpListener. The routes
// are listed in Program.cs.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Telerik.CommonInstaller.ServiceStub
{
    /// <summary>
    /// Serves every HTTP route but the SOAP service, each request on a pool thread.
    /// </summary>
    public class RestService
    {
        private readonly ServiceState state;
        private readonly HttpListener listener = new HttpListener();

        public RestService(ServiceState state)
        {
            this.state = state;
            this.listener.Prefixes.Add(state.BaseAddress.AbsoluteUri);
        }

        private Catalogue Catalogue
        {
            get { return this.state.Catalogue; }
        }

        public void Start()
        {
            this.listener.Start();
            new Thread(this.Listen) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            this.listener.Stop();
        }

        private void Listen()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = this.listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }

                ThreadPool.QueueUserWorkItem(_ => this.Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            try
            {
                this.Route(context, context.Request.Url.AbsolutePath.Trim('/').Split('/'));
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                TrySend(context, 500, new { error = e.Message });
            }
            finally
            {
                try
                {
                    context.Response.Close();
                }
                catch (Exception)
                {
                }
            }
        }

        private void Route(HttpListenerContext context, string[] path)
        {
            var request = context.Request;
            string route = string.Join("/", path);
            if (path[0] == "oauth" && request.HttpMethod == "POST")
            {
                this.IssueToken(context);
            }
            else if (path[0] == "config" && path.Length == 2)
            {
                this.SendConfigurationFile(context, path[1]);
            }
            else if (path[0] == "files" && path.Length == 3)
            {
                this.SendFile(context, path[1]);
            }
            else if (route == "amazonDotTest.gif")
            {
                // The storage probe (storage_test_endpoint): any answer means reachable.
                SendBytes(context, 200, new byte[0]);
            }
            else if (route == "runtime/v1/public")
            {
                this.SendPublicReleases(context);
            }
            else if (route == "runtime/v1/public/files")
            {
                this.SendPublicFiles(context);
            }
            else
            {
                // The other routes take the bearer token of a client or a user.
                CatalogueUser user;
                if (!this.state.TryGetAccessTokenUser(GetBearerToken(request), out user))
                {
                    Send(context, 401, new { error = "invalid_token" });
                }
                else if (route == "runtime/v1/users" && request.HttpMethod == "POST")
                {
                    this.SignUp(context);
                }
                else if (path.Length == 4 && route.StartsWith("runtime/v1/info/"))
                {
                    this.SendInstallerInfo(context, path[3]);
                }
                else if (route == "runtime/v1/licensed")
                {
                    this.SendLicensedReleases(context, user);
                }
                else if (path.Length == 5 && route.StartsWith("runtime/v1/files/") && path[4] == "link")
                {
                    this.SendFileLink(context, path[3], user);
                }
                else if (route == "runtime/v1/licenses" && request.HttpMethod == "POST")
                {
                    this.CreateLicense(context, user);
                }
                else if (route == "tracking/v1/events" || route == "metrics/v1/events" || route == "metrics/v1/events/errors")
                {
                    string kind = route == "tracking/v1/events" ? "TrackingEvent" : route == "metrics/v1/events" ? "Metric" : "Error";
                    this.state.Record(kind, JToken.Parse(ReadBody(request)));
                    Send(context, 200, new { });
                }
                else
                {
                    Send(context, 404, new { error = "not_found" });
                }
            }
        }

        /// <summary>
        /// The token issuer: the client's Basic credentials, then the client_credentials,
        /// password or refresh_token grant. A wrong user, password or refresh token gives 400.
        /// </summary>
        private void IssueToken(HttpListenerContext context)
        {
            if (!this.IsKnownClient(context.Request.Headers["Authorization"]))
            {
                Send(context, 401, new { error = "invalid_client" });
                return;
            }

            var form = ParseForm(ReadBody(context.Request));
            string grantType = form.ContainsKey("grant_type") ? form["grant_type"] : null;
            CatalogueUser user = null;
            string refreshToken = null;
            bool granted = true;
            if (grantType == "password")
            {
                user = this.state.SignIn(form.ContainsKey("username") ? form["username"] : null, form.ContainsKey("password") ? form["password"] : null, null);
                granted = user != null;
                refreshToken = granted ? this.state.IssueRefreshToken(user) : null;
            }
            else if (grantType == "refresh_token")
            {
                refreshToken = form.ContainsKey("refresh_token") ? form["refresh_token"] : null;
                granted = this.state.TryGetRefreshTokenUser(refreshToken, out user);
            }
            else if (grantType != "client_credentials")
            {
                granted = false;
            }

            this.state.Record("Token", new { GrantType = grantType, User = user?.Email ?? (form.ContainsKey("username") ? form["username"] : null), Granted = granted });
            if (!granted)
            {
                // A request without grant_type is answered unsupported_grant_type here, while
                // OAuth 2.0 names a missing required parameter invalid_request and keeps
                // unsupported_grant_type for a grant type the server does not support.
                Send(context, 400, new { error = grantType == "password" || grantType == "refresh_token" ? "invalid_grant" : "unsupported_grant_type" });
                return;
            }

            string accessToken = this.state.IssueAccessToken(user);
            // For the client_credentials grant, refreshToken stays null, so this answer still has
            // a refresh_token field, set to JSON null. OAuth 2.0 advises leaving the refresh token
            // out of that grant's answer altogether.
            Send(context, 200, new JObject
            {
                { "access_token", accessToken },
                { "refresh_token", refreshToken },
                { "token_type", "Bearer" },
                { "expires_in", 3600 },
                { "AccessToken", accessToken },
                { "RefreshToken", refreshToken }
            });
        }

        private bool IsKnownClient(string authorization)
        {
            if (authorization == null || !authorization.StartsWith("Basic "))
            {
                return false;
            }

            string credentials = Encoding.GetEncoding("ISO-8859-1").GetString(Convert.FromBase64String(authorization.Substring(6)));
            int colon = credentials.IndexOf(':');
            return colon > 0 && Uri.UnescapeDataString(credentials.Substring(0, colon)) == this.Catalogue.ClientId && credentials.Substring(colon + 1) == this.Catalogue.ClientSecret;
        }

        /// <summary>
        /// A new pending account with a password; 409 when the e-mail is taken.
        /// </summary>
        private void SignUp(HttpListenerContext context)
        {
            var body = JObject.Parse(ReadBody(context.Request));
            var profile = (JObject)body["Profile"] ?? new JObject();
            var user = new CatalogueUser
            {
                Email = (string)body["Email"],
                Password = (string)body["Password"],
                FirstName = (string)profile["FirstName"],
                LastName = (string)profile["LastName"],
                Company = (string)profile["Company"],
                Country = (string)profile["Country"],
                Phone = (string)profile["Phone"]
            };
            if (string.IsNullOrEmpty(user.Email) || string.IsNullOrEmpty(user.Password))
            {
                Send(context, 400, new { error = "Email and Password are required." });
                return;
            }

            bool created = this.state.AddPendingUser(user, (string)body["ActivationEmailTemplateName"]) != null;
            this.state.Record("SignUp", new { user.Email, user.FirstName, user.LastName, user.Company, user.Country, user.Phone, ActivationEmailTemplateName = (string)body["ActivationEmailTemplateName"], Created = created });
            if (created)
            {
                Send(context, 201, new { user.Email });
            }
            else
            {
                Send(context, 409, new { error = "A user with this e-mail already exists." });
            }
        }

        private void SendInstallerInfo(HttpListenerContext context, string code)
        {
            var collection = this.Catalogue.FindCollection(code);
            if (collection == null)
            {
                Send(context, 404, new { error = "Unknown installer collection " + code });
                return;
            }

            var items = collection.Products.Select(this.Catalogue.FindProduct).Where(p => p != null).Select(p => new
            {
                p.ProductId,
                p.ProductCode,
                p.Name,
                p.Type,
                p.Selected,
                p.Tags,
                p.AdditionalInfo
            });
            Send(context, 200, new { collection.Code, collection.Name, Items = items, collection.ActivationEmailTemplates, collection.AdditionalInfo });
        }

        /// <summary>
        /// The free and trial releases of the products, newest first, without their files.
        /// </summary>
        private void SendPublicReleases(HttpListenerContext context)
        {
            var codes = JsonConvert.DeserializeObject<string[]>(context.Request.QueryString["productCodes"] ?? "[]") ?? new string[0];
            var releases = codes.SelectMany(this.Catalogue.ReleasesOf).Where(r => !r.IsPurchased);
            Send(context, 200, releases.Select(r => ToJson(r, null)));
        }

        private void SendPublicFiles(HttpListenerContext context)
        {
            var releaseIds = JsonConvert.DeserializeObject<Guid[]>(context.Request.QueryString["releaseids"] ?? "[]") ?? new Guid[0];
            var tags = JsonConvert.DeserializeObject<string[]>(context.Request.QueryString["tags"] ?? "null");
            var files = this.Catalogue.Releases.Where(r => !r.IsPurchased && releaseIds.Contains(r.ReleaseId)).SelectMany(r => FilterFiles(r, tags));
            Send(context, 200, files.Select(ToJson));
        }

        /// <summary>
        /// The purchased releases of the products that the signed-in user's licences cover, with
        /// their files; none for a client token.
        /// </summary>
        private void SendLicensedReleases(HttpListenerContext context, CatalogueUser user)
        {
            var codes = JsonConvert.DeserializeObject<string[]>(context.Request.QueryString["productCodes"] ?? "[]") ?? new string[0];
            var tags = JsonConvert.DeserializeObject<string[]>(context.Request.QueryString["tags"] ?? "null");
            var releases = codes.SelectMany(this.Catalogue.ReleasesOf).Where(r => r.IsPurchased && user != null && CatalogueUser.MayHave(user, r));
            Send(context, 200, releases.Select(r => ToJson(r, FilterFiles(r, tags))));
        }

        /// <summary>
        /// Redirects to the file's download address (with a ticket) when the token's user may have
        /// its release. A configuration file name in place of the hash redirects to config/{name}.xml.
        /// </summary>
        private void SendFileLink(HttpListenerContext context, string hash, CatalogueUser user)
        {
            var file = this.Catalogue.Files.FirstOrDefault(f => f.Hash == hash);
            string location = null;
            int status = 302;
            if (file != null && CatalogueUser.MayHave(user, file.Release))
            {
                string ticket;
                location = this.state.IssueDownloadAddress(file, out ticket);
            }
            else if (file != null)
            {
                status = 403;
            }
            else if (this.Catalogue.FindConfigurationFile(hash + ".xml") != null)
            {
                location = new Uri(this.state.BaseAddress, "config/" + hash + ".xml").AbsoluteUri;
            }
            else
            {
                status = 404;
            }

            this.state.Record("FileLink", new { Hash = hash, FileName = context.Request.QueryString["filename"], Protocol = context.Request.QueryString["protocol"], User = user?.Email, Status = status });
            if (location != null)
            {
                context.Response.RedirectLocation = location;
            }

            Send(context, status, new { });
        }

        /// <summary>
        /// The licence server is not rebuilt: every request is recorded and answered 403.
        /// </summary>
        private void CreateLicense(HttpListenerContext context, CatalogueUser user)
        {
            var body = JObject.Parse(ReadBody(context.Request));
            this.state.Record("License", new { ReleaseId = (Guid?)body["releaseId"], Usage = body["usage"], User = user?.Email, Status = 403 });
            SendBytes(context, 403, new byte[0]);
        }

        private void SendConfigurationFile(HttpListenerContext context, string name)
        {
            string path = this.Catalogue.FindConfigurationFile(name);
            if (path == null)
            {
                Send(context, 404, new { error = "not_found" });
                return;
            }

            context.Response.ContentType = "text/xml; charset=utf-8";
            SendBytes(context, 200, File.ReadAllBytes(path));
        }

        /// <summary>
        /// An installer file for a ticket issued for it, whole or the one byte range asked for.
        /// </summary>
        private void SendFile(HttpListenerContext context, string hash)
        {
            var request = context.Request;
            var response = context.Response;
            string ticket = request.QueryString["ticket"] ?? request.Cookies["ticket"]?.Value;
            var file = this.state.FindTicketFile(ticket);
            if (file == null || file.Hash != hash)
            {
                this.state.Record("FileDownload", new { Hash = hash, Status = 403 });
                Send(context, 403, new { error = "No valid download ticket." });
                return;
            }

            long start = 0;
            long end = file.Size - 1;
            int status = 200;
            string range = request.Headers["Range"];
            if (range != null)
            {
                // Only one range in the form bytes=a-b, bytes=a- or bytes=-n is understood. Any
                // other Range header, such as several ranges, another unit or a malformed value,
                // falls through to start = Size and gets 416. A reversed range such as bytes=5-3
                // also gets 416. HTTP instead lets a server ignore a Range header it cannot parse,
                // or one whose last position is below its first, and send the whole file with 200.
                var match = Regex.Match(range.Trim(), @"^bytes=(\d*)-(\d*)$");
                if (match.Success && match.Groups[1].Value.Length > 0)
                {
                    start = long.Parse(match.Groups[1].Value);
                    end = match.Groups[2].Value.Length > 0 ? Math.Min(long.Parse(match.Groups[2].Value), file.Size - 1) : end;
                }
                else if (match.Success && match.Groups[2].Value.Length > 0)
                {
                    start = Math.Max(0, file.Size - long.Parse(match.Groups[2].Value));
                }
                else
                {
                    start = file.Size;
                }

                status = start < file.Size && start <= end ? 206 : 416;
            }

            this.state.Record("FileDownload", new { Hash = hash, file.Name, Range = range, Status = status });
            response.AddHeader("Accept-Ranges", "bytes");
            if (status == 416)
            {
                response.AddHeader("Content-Range", "bytes */" + file.Size);
                SendBytes(context, 416, new byte[0]);
                return;
            }

            if (status == 206)
            {
                response.AddHeader("Content-Range", string.Format("bytes {0}-{1}/{2}", start, end, file.Size));
            }

            response.StatusCode = status;
            response.ContentType = "application/octet-stream";
            response.ContentLength64 = end - start + 1;
            if (request.HttpMethod == "HEAD")
            {
                return;
            }

            using (var stream = File.OpenRead(file.Path))
            {
                stream.Position = start;
                var buffer = new byte[81920];
                long left = end - start + 1;
                int read;
                while (left > 0 && (read = stream.Read(buffer, 0, (int)Math.Min(buffer.Length, left))) > 0)
                {
                    response.OutputStream.Write(buffer, 0, read);
                    left -= read;
                }
            }
        }

        private static object ToJson(CatalogueRelease release, IEnumerable<CatalogueFile> files)
        {
            return new
            {
                release.ReleaseId,
                release.ProductCode,
                Version = new { Title = release.Version },
                release.DevelopmentStage,
                release.ReleaseDate,
                release.DownloadType,
                release.DownloadOptionId,
                Files = files?.Select(ToJson)
            };
        }

        private static object ToJson(CatalogueFile file)
        {
            return new { file.Id, file.Release.ReleaseId, file.Hash, file.Name, file.Size, file.UserData, file.Tags };
        }

        /// <summary>
        /// The release's files that carry every one of the tags (all files for no tags).
        /// </summary>
        private static IEnumerable<CatalogueFile> FilterFiles(CatalogueRelease release, string[] tags)
        {
            return release.Files.Where(f => tags == null || !tags.Except(f.Tags).Any());
        }

        private static string GetBearerToken(HttpListenerRequest request)
        {
            string authorization = request.Headers["Authorization"];
            return authorization != null && authorization.StartsWith("Bearer ") ? authorization.Substring(7) : null;
        }

        /// <summary>
        /// The request body as text, gunzipped when its Content-Encoding is gzip.
        /// </summary>
        private static string ReadBody(HttpListenerRequest request)
        {
            Stream stream = request.InputStream;
            if ((request.Headers["Content-Encoding"] ?? string.Empty).Contains("gzip"))
            {
                stream = new GZipStream(stream, CompressionMode.Decompress);
            }

            using (var reader = new StreamReader(stream, Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        private static Dictionary<string, string> ParseForm(string body)
        {
            return body.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(pair => pair.Split(new[] { '=' }, 2))
                .ToDictionary(pair => Uri.UnescapeDataString(pair[0].Replace('+', ' ')), pair => pair.Length > 1 ? Uri.UnescapeDataString(pair[1].Replace('+', ' ')) : string.Empty);
        }

        private static void Send(HttpListenerContext context, int status, object body)
        {
            context.Response.ContentType = "application/json; charset=utf-8";
            SendBytes(context, status, Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(body)));
        }

        private static void TrySend(HttpListenerContext context, int status, object body)
        {
            try
            {
                Send(context, status, body);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Each answer closes its connection, so no idle connection of a client outlives a Stop.
        /// </summary>
        private static void SendBytes(HttpListenerContext context, int status, byte[] body)
        {
            context.Response.StatusCode = status;
            context.Response.KeepAlive = false;
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
        }
    }
}
