/*
 * Wraps a REST client to talk to the download service and the tracking service: sign-up and
 * credential handoff, product and release queries, file link and license requests, and telemetry
 * posts. Download URLs are built by Combine from the base URL given to the constructor, while the
 * three tracking endpoints are fixed at construction. Release queries fetch JSON, deserialize it
 * into model arrays and then drop files that lack a required tag. Each Log method wraps its event
 * in a LogEvent envelope and posts it to the events endpoint; metrics and errors go as flat
 * dictionaries to their own endpoints.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Telerik.CommonInstaller.DataAccess.Events;
using Telerik.CommonInstaller.DataAccess.Helpers;
using Telerik.CommonInstaller.DataAccess.RestClient;
using Telerik.CommonInstaller.DataModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;

namespace Telerik.CommonInstaller.DataAccess
{
    public class DownloadsService : IDownloadsService
    {
        private readonly RestClient.RestClient restClient;
        private readonly Uri downloadsBaseUrl;
        private readonly string logSource;
        private readonly string eventsEndpoint;
        private readonly string metricsEndpoint;
        private readonly string errorsEndpoint;
        /// <summary>
        /// Version of the assembly that holds this class, computed once and sent as SourceVersion
        /// in every metrics and error payload.
        /// </summary>
        private static readonly string AssemblyVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();

        public DownloadsService(RestClient.RestClient restClient, Uri downloadsBaseUrl, Uri trackingBaseUrl, string logSource)
        {
            this.restClient = restClient;
            this.downloadsBaseUrl = downloadsBaseUrl;
            this.logSource = logSource;

            eventsEndpoint = Combine(trackingBaseUrl, "/tracking/v1/events");
            metricsEndpoint = Combine(trackingBaseUrl, "/metrics/v1/events");
            errorsEndpoint = Combine(trackingBaseUrl, "/metrics/v1/events/errors");

            // Nagle's algorithm is turned off on the service point of each tracking endpoint, so
            // small telemetry posts go out at once instead of being held back to coalesce with
            // later data.
            ServicePointManager.FindServicePoint(new Uri(eventsEndpoint)).UseNagleAlgorithm = false;
            ServicePointManager.FindServicePoint(new Uri(metricsEndpoint)).UseNagleAlgorithm = false;
            ServicePointManager.FindServicePoint(new Uri(errorsEndpoint)).UseNagleAlgorithm = false;
        }

        public void SetUser(string username, string password)
        {
            restClient.SetUser(username, password);
        }

        public void SetUser(string authorizationCode, string redirectUri, string provider)
        {
            restClient.SetUser(authorizationCode, redirectUri, provider);
        }

        public void SetUserAccessToken(AccessTokenResponse accessToken)
        {
            restClient.SetUserAccessToken(accessToken);
        }

        public AccessTokenResponse GetUserAccessToken()
        {
           var userAccessToken = restClient.GetUserAccessToken();

           return userAccessToken;
        }

        public bool CheckIsRefreshTokenValid(string refreshToken)
        {
            var isValid = restClient.CheckIsRefreshTokenValid(refreshToken);

            return isValid;
        }

        /// <summary>
        /// Posts the account and its profile fields to the users endpoint; on success, the same
        /// email and password are handed to the REST client for later calls.
        /// </summary>
        public SignupStatus SignUp(UserInfo user)
        {
            var signUpUrl = Combine(downloadsBaseUrl, "/runtime/v1/users");
            var signUpPayload = JsonConvert.SerializeObject(new
                {
                    ActivationEmailTemplateName = user.ActivationEmailTemplateName,
                    Email = user.Email,
                    Password = user.Password,
                    Profile = new Dictionary<string, string>
                    {
                        {"FirstName", user.FirstName},
                        {"LastName", user.LastName},
                        {"Company", user.Company},
                        {"Country", user.Country.ToString()},
                        {"Phone", user.Phone}
                    }
                });

            WebHeaderCollection headers;
            try
            {
                restClient.ExecuteRequest(signUpUrl, "POST", out headers, signUpPayload, false, false);
                restClient.SetUser(user.Email, user.Password);
                return SignupStatus.Success;
            }
            catch (WebException we)
            {
                // A 409 response maps to Conflict; any other WebException falls through to
                // Failure, while exceptions of other types are not caught and reach the caller.
                var httpResponse = we.Response as HttpWebResponse;
                if (httpResponse != null && httpResponse.StatusCode == HttpStatusCode.Conflict)
                {
                    return SignupStatus.Conflict;
                }
            }

            return SignupStatus.Failure;
        }        

        /// <summary>
        /// Fetches the installer configuration for a code and, before returning it, preselects
        /// items for the two collection codes that SetupInstallerCollection handles.
        /// </summary>
        public DownloadsInstallerInfo GetAvailableProducts(string configurationCode)
        {
            var url = Combine(downloadsBaseUrl, "/runtime/v1/info/" + configurationCode);

            WebHeaderCollection headers;
            var result = restClient.ExecuteRequest(url, "GET", out headers, null, false, false);
           
            var deserializedResult = JsonConvert.DeserializeObject<DownloadsInstallerInfo>(result);
            SetupInstallerCollection(deserializedResult);
            
            return deserializedResult;
        }

        /// <summary>
        /// Uses the default tag list, so only files tagged msi are kept.
        /// </summary>
        public Release[] GetPublicDownloads(string[] productCodes)
        {
            return GetPublicDownloads(productCodes, Tags);
        }

        /// <summary>
        /// Makes two calls: first the releases for the product codes, then the files for those
        /// release ids and tags. Files are then matched to releases by ReleaseId and filtered again
        /// by tag. A null code list is sent as an empty JSON array.
        /// </summary>
        public Release[] GetPublicDownloads(string[] productCodes, string[] fileTags)
        {
            var productCodesSerialized = JsonConvert.SerializeObject(productCodes ?? new string[0]);
            // Each parameter is a JSON array escaped into the query string; for example, codes
            // ["CP"] become %5B%22CP%22%5D. The {0} placeholder survives Combine because Combine
            // only concatenates.
            var releasesUri = string.Format(Combine(downloadsBaseUrl, "/runtime/v1/public?productCodes={0}"), Uri.EscapeDataString(productCodesSerialized));
            WebHeaderCollection headers;
            var result = restClient.ExecuteRequest(releasesUri, "GET", out headers, null, true, false);
            var releases = JsonConvert.DeserializeObject<Release[]>(result);

            var releaseIds = releases.Select(release => release.ReleaseId).ToArray();

            var filesUri = string.Format(Combine(downloadsBaseUrl, "/runtime/v1/public/files?releaseids={0}&tags={1}"), Uri.EscapeDataString(JsonConvert.SerializeObject(releaseIds)), Uri.EscapeDataString(JsonConvert.SerializeObject(fileTags)));
            result = restClient.ExecuteRequest(filesUri, "GET", out headers, null, true, false);
            var files = JsonConvert.DeserializeObject<DownloadFile[]>(result);
            foreach (var release in releases)
            {
                // A release with no matching file gets an empty array, not null.
                release.Files = files.Where(file => file.ReleaseId == release.ReleaseId).ToArray();
            }

            FilterReleaseFiles(releases, fileTags);

            return releases;
        }
        
        /// <summary>
        /// Unlike the public path, a single call returns the releases; the msi tag is sent to the
        /// server, and any files the releases carry are filtered by it again locally.
        /// </summary>
        public Release[] GetPurchasedDownloads(string[] productCodes)
        {
            var uriTemplate = Combine(downloadsBaseUrl, "/runtime/v1/licensed?productCodes={0}&tags={1}");

            var productCodesSerialized = JsonConvert.SerializeObject(productCodes ?? new string[0]);
            var relativeUri = string.Format(uriTemplate, Uri.EscapeDataString(productCodesSerialized), Uri.EscapeDataString(JsonConvert.SerializeObject(Tags)));

            WebHeaderCollection headers;
            var result = restClient.ExecuteRequest(relativeUri, "GET", out headers, null, false, false);

            var purchasedReleases = JsonConvert.DeserializeObject<Release[]>(result);

            FilterReleaseFiles(purchasedReleases, Tags);

            return purchasedReleases;
        }
        
        public string GetFileLocation(DownloadOptionFile file)
        {
            return GetFileDownloadLocation(file, "/runtime/v1/files/{0}/link?filename={1}");
        }

        /// <summary>
        /// Both location methods ask the service for a file link by hash and escaped name; this
        /// variant only adds protocol=http to the query.
        /// </summary>
        public string GetUnsecureFileLocation(DownloadOptionFile file)
        {
            return GetFileDownloadLocation(file, "/runtime/v1/files/{0}/link?filename={1}&protocol=http");
        }

        /// <summary>
        /// Requests a license for the file's release, tags the usage with the session, log source
        /// and file id, and returns the raw JSON response as a JObject.
        /// </summary>
        public JObject CreateLicense(DownloadOptionFile file, Guid sessionId)
        {
            var licenseUri = Combine(downloadsBaseUrl, "/runtime/v1/licenses");

            var requestData = new
            {
                releaseId = file.ReleaseId,
                usage = new
                {
                    sessionId,
                    source = logSource,
                    fileId = file.FileId
                }
            };
            var csvSeparatedProducts = JsonConvert.SerializeObject(requestData);

            WebHeaderCollection headers;
            var result = restClient.ExecuteRequest(licenseUri, "POST", out headers, csvSeparatedProducts, false, false);

            return JObject.Parse(result);
        }

        public void LogSessionStart(SessionStart data, Guid sessionId)
        {
            // The session start event is the only one serialized with an extra converter,
            // ProducAdditionalInfoTrimmer.
            LogEvent(data, sessionId, new ProducAdditionalInfoTrimmer());
        }

        public void LogSessionEnd(SessionEnd data, Guid sessionId)
        {
            LogEvent(data, sessionId);
        }

        public void LogUserSelection(UserSelection data, Guid sessionId)
        {
            LogEvent(data, sessionId);
        }   

        public void LogUserCancelation(UserCancelation data, Guid sessionId)
        {
            LogEvent(data, sessionId);
        }

        public void LogDownloadStart(DownloadStart data, Guid sessionId)
        {
            LogEvent(data, sessionId);
        }

        public void LogDownloadEnd(DownloadEnd data, Guid sessionId)
        {
            LogEvent(data, sessionId);
        }

        public void LogInstallationStart(InstallationStart data, Guid sessionId)
        {
            LogEvent(data, sessionId);
        }

        public void LogInstallationEnd(InstallationEnd data, Guid sessionId)
        {
            LogEvent(data, sessionId);
        }

        public void LogUserAuthentication(UserAuthentication data, Guid sessionId)
        {
            LogEvent(data, sessionId);
        }

        public void LogFinalAction(FinalAction data, Guid sessionId)
        {
            LogEvent(data, sessionId);
        }

        public void LogStepTiming(StepTiming data, Guid sessionId)
        {
            LogEvent(data, sessionId);
        }

        /// <summary>
        /// Metrics and errors share the same payload shape and differ only in their endpoint.
        /// </summary>
        public void ReportMetrics(string metricsType, IDictionary<string, object> metricsPayload, Guid sessionId)
        {
            var requestData = GetRequestData(metricsType, metricsPayload, sessionId);
            ExecutePostRequest(metricsEndpoint, requestData);
        }

        public void ReportError(string errorType, IDictionary<string, object> errorPayload, Guid sessionId)
        {
            var requestData = GetRequestData(errorType, errorPayload, sessionId);
            ExecutePostRequest(errorsEndpoint, requestData);
        }

        /// <summary>
        /// Wraps the event in a LogEvent envelope whose Type comes from the event's GetLogType,
        /// serializes it with any given converters and posts it to the events endpoint.
        /// </summary>
        private void LogEvent<TEvent>(TEvent data, Guid sessionId, params JsonConverter[] converters) where TEvent : ILogEvent
        {
            var logEvent = new LogEvent<TEvent>(sessionId, data, logSource);
            var postData = JsonConvert.SerializeObject(logEvent, converters);

            WebHeaderCollection headers;
            restClient.ExecuteRequest(eventsEndpoint, "POST", out headers, postData, false, true);
        }

        /// <summary>
        /// Fixed fields are written first and payload keys after, so a payload key can override a
        /// fixed value; for example, a payload {Source: "x"} replaces logSource.
        /// </summary>
        private Dictionary<string, object> GetRequestData(string metricsType, IDictionary<string, object> metricsPayload, Guid sessionId)
        {
            var requestData = new Dictionary<string, object>();
            requestData["Type"] = metricsType;
            requestData["SessionId"] = sessionId;
            requestData["Source"] = logSource;
            requestData["SourceVersion"] = AssemblyVersion;
            requestData["Timestamp"] = DateTime.UtcNow;

            foreach (var key in metricsPayload.Keys)
            {
                requestData[key] = metricsPayload[key];
            }

            return requestData;
        }

        private void ExecutePostRequest(string endpoint, IDictionary<string, object> data)
        {
            // ISO date handling makes the UTC Timestamp serialize as an ISO 8601 string.
            var serializedPayload = JsonConvert.SerializeObject(data, Formatting.None, new JsonSerializerSettings
            {
                DateFormatHandling = DateFormatHandling.IsoDateFormat    
            });

            WebHeaderCollection headers;
            restClient.ExecuteRequest(endpoint, "POST", out headers, serializedPayload, false, true);
        }

        /// <summary>
        /// Keeps only files whose Tags contain every requested tag. With tags [msi], a file tagged
        /// [msi, x64] stays, while one tagged [zip] is dropped because Except leaves msi. An empty
        /// tag list keeps all files, and releases with null or empty Files are left as they are.
        /// </summary>
        private void FilterReleaseFiles(Release[] releases, string[] fileTags)
        {
            foreach (var release in releases)
            {
                if (release.Files != null && release.Files.Any())
                {
                    release.Files =
                        release.Files.Where(file => !fileTags.Except(file.Tags).Any())
                            .ToArray();
                }
            }
        }

        /// <summary>
        /// Formats the path with the file hash and escaped name and returns the response's Location
        /// header; the indexer yields null when that header is absent.
        /// </summary>
        private string GetFileDownloadLocation(DownloadOptionFile file, string uriPath)
        {
            var downloadUrl = Combine(downloadsBaseUrl, string.Format(uriPath, file.Hash, Uri.EscapeDataString(file.Name)));

            WebHeaderCollection headers;
            restClient.ExecuteRequest(downloadUrl, "GET", out headers, null, false, false);
            var location = headers[HttpResponseHeader.Location];

            return location;
        }

        /// <summary>
        /// Strips one leading slash and appends the rest to the base's AbsoluteUri with no
        /// separator added, so a base that carries a path must end with '/'. A bare host base works
        /// because its AbsoluteUri ends with '/'.
        /// </summary>
        private string Combine(Uri baseUrl, string relativeUrl)
        {
            if ((relativeUrl ?? string.Empty).StartsWith("/"))
            {
                relativeUrl = relativeUrl.Substring(1);
            }

            return baseUrl.AbsoluteUri + relativeUrl;
        }  

        /// <summary>
        /// Both setups run, and each acts only when the installer code matches its collection code,
        /// ignoring case.
        /// </summary>
        private void SetupInstallerCollection(DownloadsInstallerInfo installerInfo)
        {
            SetupDevCraftInstaller(installerInfo);
            SetupSitefinityInstaller(installerInfo);
        }

        private void SetupDevCraftInstaller(DownloadsInstallerInfo installerInfo)
        {
            if (DownloadsConfiguration.CheckIsDevCraftCollection(installerInfo.Code))
            {
                foreach (var product in installerInfo.Items)
                {
                    product.Selected = true;
                    // Every item in the ULTIMATE collection is preselected and typed New.
                    product.Type = ProductType.New.ToString();
                }
            }
        }

        private void SetupSitefinityInstaller(DownloadsInstallerInfo installerInfo)
        {
            if (DownloadsConfiguration.CheckIsSitefinityCollection(installerInfo.Code))
            {
                foreach (var product in installerInfo.Items)
                {
                    // The SF collection only preselects its items; their Type stays as the service
                    // sent it.
                    product.Selected = true ; 
                }
            }
        }

        /// <summary>
        /// Default file tag list, used by the single-argument public overload and by purchased
        /// downloads.
        /// </summary>
        private static readonly string[] Tags = new[] { "msi" };
    }
}
