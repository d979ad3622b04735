/*
 * Declares the calls the installer makes to the downloads service: setting the user by password,
 * by authorization code or from a stored token pair, product and release lookups, file locations,
 * licence creation and usage reporting. Every Log and Report call, and CreateLicense, takes the
 * session Guid, so events from one installer run share it.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Telerik.CommonInstaller.DataAccess.Events;
using Telerik.CommonInstaller.DataModels;

namespace Telerik.CommonInstaller.DataAccess
{
    /// <summary>
    /// The download, licence, token and tracking calls of the downloads service.
    /// </summary>
    public interface IDownloadsService
    {
        void SetUser(string username, string password);

        /// <summary>
        /// Takes the parameters of an OAuth 2.0 authorization-code exchange: the code, the redirect
        /// URI it was issued for, and the provider name.
        /// </summary>
        void SetUser(string authorizationCode, string redirectUri, string provider);

        /// <summary>
        /// Paired with GetUserAccessToken; AccessTokenResponse holds the access and refresh tokens
        /// under their OAuth 2.0 JSON names.
        /// </summary>
        void SetUserAccessToken(AccessTokenResponse accessToken);

        AccessTokenResponse GetUserAccessToken();

        bool CheckIsRefreshTokenValid(string refreshToken);

        SignupStatus SignUp(UserInfo user);

        DownloadsInstallerInfo GetAvailableProducts(string configurationCode);

        Release[] GetPublicDownloads(string[] productCodes);

        Release[] GetPublicDownloads(string[] productCodes, string[] fileTags);

        Release[] GetPurchasedDownloads(string[] productCodes);

        string GetFileLocation(DownloadOptionFile file);

        string GetUnsecureFileLocation(DownloadOptionFile file);

        JObject CreateLicense(DownloadOptionFile file, Guid sessionId);

        void LogSessionStart(SessionStart data, Guid sessionId);

        void LogSessionEnd(SessionEnd data, Guid sessionId);

        void LogUserSelection(UserSelection data, Guid sessionId);

        void LogUserCancelation(UserCancelation data, Guid sessionId);

        void LogDownloadStart(DownloadStart data, Guid sessionId);

        void LogDownloadEnd(DownloadEnd data, Guid sessionId);

        void LogInstallationStart(InstallationStart data, Guid sessionId);

        void LogInstallationEnd(InstallationEnd data, Guid sessionId);

        void LogUserAuthentication(UserAuthentication data, Guid sessionId);

        void LogFinalAction(FinalAction data, Guid sessionId);

        void LogStepTiming(StepTiming data, Guid sessionId);

        /// <summary>
        /// Unlike the typed Log calls, metrics and errors are named by a string type and carry
        /// free-form payload dictionaries.
        /// </summary>
        void ReportMetrics(string metricsType, IDictionary<string, object> metricsPayload, Guid sessionId);

        void ReportError(string errorType, IDictionary<string, object> errorPayload, Guid sessionId);
    }
}
