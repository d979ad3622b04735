/*
 * Wraps two remote services behind one process-wide singleton: a WCF ProductVersionServiceClient
 * for sessions, registration, authentication, product queries and installer logging, and an
 * IDownloadsService for sign-up, downloads, licenses and event telemetry. InitializeService must
 * run before Instance is read. The session start methods set the sessionId, and
 * StartApplicationSession also sets the InstallerCollectionId, that later calls capture. Every
 * call passes through RetryHandler and then one of three policies: ExecuteWebServiceCall maps
 * failures to DataAccess or Connectivity exceptions and can re-run a call, the SafeExecute
 * variants swallow failures and return defaults, and the Async variants run on the thread pool
 * without surfacing errors.
 */
using System;
using System.Configuration;
using System.Net;
using System.ServiceModel;
using System.Threading;
using Newtonsoft.Json.Linq;
using Telerik.WebSite.Data;
using Telerik.WebSite.DataContracts;
using Telerik.WebSite.DataContracts.InstallerCollection;
using Telerik.WebSite.DataContracts.Subscription;
using Telerik.CommonInstaller.DataAccess.Events;
using Telerik.CommonInstaller.DataAccess.Exceptions;
using Telerik.CommonInstaller.DataAccess.Helpers;
using Telerik.CommonInstaller.DataAccess.RestClient;
using Telerik.CommonInstaller.DataModels;
using Telerik.WebSite.Data.CustomDataObjects;
using System.Collections.Generic;
using Configuration = Telerik.WebSite.DataContracts.Configuration;
using LicenseType = Telerik.WebSite.Data.LicenseType;

namespace Telerik.CommonInstaller.DataAccess
{
	public class ProductVersionServiceWrapper
	{
        /// <summary>
        /// Format string whose {0} receives connectivityIssuesRetryAttemptCount when
        /// HandleConnectivityException gives up.
        /// </summary>
        private static readonly string ConnectivityExceptionMessage = "Failed to connect to a web service. Retry attempts count: {0}";
        private static readonly string ServiceExceptionMessage = "Failed to retrieve data from a web service.";
        private const string InstallationConfigurationTypeKey = "InstallationConfigurationType";
        /// <summary>
        /// Assembly version of this library, sent to the WCF service with installer collection and
        /// release queries.
        /// </summary>
        private static readonly string ApplicationVersion = typeof(ProductVersionServiceWrapper).Assembly.GetName().Version.ToString();
        /// <summary>
        /// Static, so one count is shared by every call and thread. It grows by one for each retry
        /// a WebExceptionOccurred handler approves, and returns to zero only when a retry is
        /// declined, so it also accumulates across calls that later succeed.
        /// </summary>
        private static int connectivityIssuesRetryAttemptCount = 0;
        /// <summary>
        /// Assigned once by InitializeService and returned by Instance.
        /// </summary>
        private static ProductVersionServiceWrapper instance;
        private readonly string logSource;
        /// <summary>
        /// Built lazily by the ProductVersionService property unless it is replaced through that
        /// property's setter.
        /// </summary>
        private ProductVersionServiceClient productVersionService;
        private bool canAccessAmazon;
        /// <summary>
        /// Separates "not yet tested" from a tested false result, so the connectivity test behind
        /// CanAccessAmazon runs at most once per instance.
        /// </summary>
        private bool canAccessAmazonInitialized;
        private ClientSettings clientSettings;
        private IDownloadsService downloadsService;
        /// <summary>
        /// Guid.Empty until StartApplicationSession or LogSessionStartAsync stores the caller's id.
        /// Service methods copy it into a local before building their lambda, so a call keeps the
        /// id that was current when it was issued, even if it is retried or queued.
        /// </summary>
        private Guid sessionId;

        /// <summary>
        /// Occurs when a web service invocation fails.
        /// </summary>
        public event EventHandler<ErrorEventArgs> WebExceptionOccurred;

	    /// <summary>
	    /// Private, so InitializeService is the only way to create the instance.
	    /// </summary>
	    private ProductVersionServiceWrapper(string logSource)
	    {
            this.logSource = logSource;
            this.sessionId = Guid.Empty;
        }

        public static ProductVersionServiceWrapper Instance
        {
            get
            {
                // Throws instead of creating the instance here, because the constructor needs the
                // logSource that only InitializeService receives.
                if (instance == null)
                    throw new InvalidOperationException("ProductVersionService is not initialized. You need to initialize the service before you can use it!");

                return instance;
            }
        }

        public ClientSettings ClientSettings
        {
            get
            {
                // Loaded on first read and cached. All seven appSettings keys must exist in the
                // configuration from ProductVersionServiceConfigReader, because .Value is read
                // directly from each entry.
                if (this.clientSettings == null)
                {
                    var configuration = ProductVersionServiceConfigReader.LoadConfiguration();
                    var appSettings = (AppSettingsSection)configuration.GetSection("appSettings");

                    this.clientSettings = new ClientSettings()
                    {
                        DownloadsServicesBaseUrl = appSettings.Settings["downloads_service_base_endpoint"].Value,
                        TrackingServicesBaseUrl = appSettings.Settings["tracking_service_base_endpoint"].Value,
                        TelerikIssuerAuthorizeEndpoint = appSettings.Settings["telerik_authorize_endpoint"].Value,
                        TelerikIssuerTokenEndpoint = appSettings.Settings["telerik_token_endpoint"].Value,
                        FederationIssuerTokenEndpoint = appSettings.Settings["federation_token_endpoint"].Value,
                        ClientId = appSettings.Settings["client_id"].Value,
                        ClientSecret = appSettings.Settings["client_secret"].Value
                    };
                }

                return clientSettings;
            }
        }

        public virtual IDownloadsService DownloadsService
        {
            get
            {
                // Created on first use from ClientSettings. Both base URLs must be absolute URI
                // strings, or the Uri constructor throws UriFormatException; the field then stays
                // null and the next access tries again.
                if (downloadsService == null)
                    downloadsService = new DownloadsService(new RestClient.RestClient(this.ClientSettings), new Uri(this.ClientSettings.DownloadsServicesBaseUrl), new Uri(this.ClientSettings.TrackingServicesBaseUrl), logSource);

                return downloadsService;
            }
        }

        /// <summary>
        /// Set from the LogSessionStart result in StartApplicationSession. It stays 0 until then,
        /// and 0 is what VerifySelectedProductsAccess, CreateLicense and LogInstallationStart send
        /// if no session has started.
        /// </summary>
        public int InstallerCollectionId { get; private set; }

        public InstallationConfigurationTypes InstallationConfigurationType
        {
            get
            {
                // Read from app config on every access, with no caching. Enum.Parse throws
                // ArgumentNullException when the key is missing and ArgumentException when the
                // value names no member. Inside StartApplicationSession's lambda that surfaces as
                // a DataAccessException through HandleException; inside LogInstallationStart it is
                // swallowed and 0 is returned.
                var installationConfiguration = ConfigurationManager.AppSettings[InstallationConfigurationTypeKey];
                var realInstallationConfigurationType = (InstallationConfigurationTypes)Enum.Parse(typeof(InstallationConfigurationTypes), installationConfiguration);
                return realInstallationConfigurationType;
            }
        }

        public bool CanAccessAmazon
        {
            get
            {
                if (!this.canAccessAmazonInitialized)
                {
                    // The flag is set before the test runs. If AmazonConnectionTestHelper throws,
                    // that exception reaches this one caller, and later reads return false without
                    // testing again.
                    this.canAccessAmazonInitialized = true;
                    this.canAccessAmazon = new AmazonConnectionTestHelper().CanAccessAmazon;
                }

                return this.canAccessAmazon;
            }
        }

        /// <summary>
        /// Protected and virtual with a setter so the WCF client can be replaced. The error paths
        /// also read this property for the endpoint URI, which builds the client if it has not been
        /// built yet.
        /// </summary>
        protected virtual ProductVersionServiceClient ProductVersionService
		{
			get
			{
                if (productVersionService == null)
                {
                    productVersionService = ProductVersionServiceBuilder.CreateProductVersionServiceClient();
                }

                return productVersionService;
			}
            set
            {
                productVersionService = value;
            }
		}

        /// <summary>
        /// Only the first call creates the instance; later calls keep it and their logSource is
        /// ignored.
        /// </summary>
        public static void InitializeService(string logSource)
        {
            if (instance == null)
                instance = new ProductVersionServiceWrapper(logSource);
        }

        public virtual void StartApplicationSession(Guid sessionId, string collectionCode, Guid machineGuid)
        {
            // Stored before the call so the lambda and every later call use the new id. If
            // LogSessionStart fails, the exception leaves InstallerCollectionId at its previous
            // value while sessionId is already updated.
            this.sessionId = sessionId;
            InstallerCollectionId = ExecuteWebServiceCall(() => ProductVersionService.LogSessionStart(machineGuid, this.sessionId, InstallationConfigurationType, collectionCode));
        }

        public virtual void EndApplicationSession(InstallerEndReasonType endReason)
        {
            Guid sessionId = this.sessionId;
            // Failures are swallowed, so ending a session never throws to the caller.
            this.SafeExecuteWebServiceCall(() => ProductVersionService.LogSessionEnd(sessionId, endReason));
        }

        public virtual UserRegistrationResult RegisterNewUser(string firstName, string lastName, string email, string country, string company)
        {
            var sessionId = this.sessionId;
            return ExecuteWebServiceCall(() => ProductVersionService.RegisterNewUser(firstName, lastName, email, country, company, sessionId));
        }

        public virtual UserRegistrationResult RegisterNewUserWithPhone(string firstName, string lastName, string email, string country, string company, string phone)
        {
            var sessionId = this.sessionId;
            return ExecuteWebServiceCall(() => ProductVersionService.RegisterNewUserWithPhone(firstName, lastName, email, country, company, phone, sessionId));
        }

        public virtual UserRegistrationResult RegisterNewUserWithPhoneAndState(string firstName, string lastName, string email, string country, string state, string company, string phone)
        {
            var sessionId = this.sessionId;
            return ExecuteWebServiceCall(() => ProductVersionService.RegisterNewUserWithPhoneAndState(firstName, lastName, email, country, state, company, phone, sessionId));
        }

        public virtual UserCredential GetUserCredential(UserCredential userCredential)
        {
            var sessionId = this.sessionId;
            var verifiedUserCredential = ExecuteWebServiceCall(() => ProductVersionService.Authenticate(userCredential, sessionId));

            if (verifiedUserCredential != null)
            {
                // Before the credential is returned it is marked remembered and its password is
                // blanked, so the verified object never carries the password. A null result passes
                // through unchanged.
                verifiedUserCredential.IsRemembered = true;
                verifiedUserCredential.Password = string.Empty;
            }

            return verifiedUserCredential;
        }

        public virtual void AuthenticatePendingUser(UserCredential user)
        {
            var sessionId = this.sessionId;
            ExecuteWebServiceCall(() => ProductVersionService.AuthenticatePendingUser(user, sessionId));
        }

        public virtual bool CheckIsClientPending(string email)
        {
            var sessionId = this.sessionId;
            return ExecuteWebServiceCall(() => ProductVersionService.IsClientPending(email, sessionId));
        }

        public ClientStatus GetClientStatus(string pendingEmail, string newEmail)
        {
            var sessionId = this.sessionId;
            return ExecuteWebServiceCall(() => ProductVersionService.GetClientStatus(pendingEmail, newEmail, sessionId));
        }

        public void ResendRegistrationEmail(string email)
        {
            var sessionId = this.sessionId;
            ExecuteWebServiceCall(() => ProductVersionService.ResendRegistrationEmail(email, sessionId));
        }

        public UserRegistrationResult LinkPendingClientWithNonExistingClient(string pendingEmail, string firstName, string lastName, string newEmail,
            string company, string country)
        {
            var sessionId = this.sessionId;
            // Differs from LinkPendingClientWithExistingClient in the fixed status sent:
            // ClientStatus.Not_Existing here, ClientStatus.Active there.
            return ExecuteWebServiceCall(() => ProductVersionService.LinkClientWithNonExistingClient(pendingEmail, firstName, lastName, newEmail, country, company, ClientStatus.Not_Existing, sessionId));
        }

        public void LinkPendingClientWithExistingClient(string pendingEmail, string existingEmail, string existingPassword)
        {
            var sessionId = this.sessionId;
            ExecuteWebServiceCall(() => ProductVersionService.LinkClientWithExistingClient(pendingEmail, existingEmail, 
                existingPassword, ClientStatus.Active, sessionId));
        }

        public virtual InstallerCollectionProxy GetInstallerCollection(string installerCollectionCode)
        {
            var sessionId = this.sessionId;
            return ExecuteWebServiceCall(() => ProductVersionService.GetProductsByInstallerCollection(installerCollectionCode, sessionId, ApplicationVersion));
        }

        public virtual InstallerDownloadInfo[] GetInstallerDownloadInfosForProductVersion(string version, string productCode, UserCredential user, Configuration configuration, bool canAccessAmazon)
        {
            var sessionId = this.sessionId;
            // The Amazon flag comes from the caller here, whereas GetControlPanelLatestRelease
            // uses the cached CanAccessAmazon property.
            return ExecuteWebServiceCall(() => ProductVersionService.GetInstallerReleasesByProductVersion(productCode, canAccessAmazon, user, ApplicationVersion, configuration, version, sessionId));
        }

        public virtual ProductVersionWithLicense[] GetLicensedProductVersions(UserCredential user)
        {
            var sessionId = this.sessionId;
            return ExecuteWebServiceCall(() => ProductVersionService.GetVersions(user, sessionId));
        }

        public ControlPanelReleaseInfo GetControlPanelLatestRelease(UserCredential user, string applicationVersion)
        {
            var sessionId = this.sessionId;
            return ExecuteWebServiceCall(() => ProductVersionService.GetControlPanelLatestRelease(CanAccessAmazon, user, applicationVersion, sessionId));
        }

        public virtual void VerifySelectedProductsAccess(PairOfProductCodeWithClientCollectionProductSelectionType[] productInfos)
        {
            var sessionId = this.sessionId;
            this.SafeExecuteWebServiceCall(() => ProductVersionService.VerifySelectedProductsAccess(InstallerCollectionId, productInfos, sessionId));
        }

        public virtual SubscriptionRemainder[] GetSubscriptionRemaindersFromInstaller(UserCredential user, TimeSpan passOffset, TimeSpan futureOffset)
        {
            var sessionId = this.sessionId;
            return ExecuteWebServiceCall(() => ProductVersionService.GetSubscriptionRemaindersFromInstaller(user, passOffset, futureOffset, sessionId));
        }

        public virtual void CreateLicense(int productFileId, int clientId, FileType fileType, LicenseType licenseType)
        {
            var sessionId = this.sessionId;
            // Sends Configuration.Trial together with the InstallerCollectionId from
            // StartApplicationSession; licenseType is passed through. Failures are swallowed.
            this.SafeExecuteWebServiceCall(() => ProductVersionService.CreateLicenseFromInstaller(productFileId, clientId, fileType, Configuration.Trial, InstallerCollectionId, sessionId, licenseType));
        }

        public int LogFileDownloadStart(int productFileId, int clientId, bool canAccessAmazon)
        {
            var sessionId = this.sessionId;
            // On failure this returns 0 instead of a download id, and a caller passing that result
            // on to LogFileDownloadEnd sends 0.
            return this.SafeExecuteWebServiceCall(() => ProductVersionService.LogFileDownloadStartFromInstaller(productFileId, clientId, canAccessAmazon, sessionId));
        }

        public void LogFileDownloadEnd(int downloadId, int productFileId, int clientId, bool canAccessAmazon)
        {
            var sessionId = this.sessionId;
            this.SafeExecuteWebServiceCall(() => ProductVersionService.LogFileDownloadEndFromInstallerV2(downloadId, productFileId, clientId, canAccessAmazon, sessionId));
        }

        public virtual int LogInstallationStart(UserCredential userCredential, int fileId, InstallationAction installationAction, LicenseType licenseType)
        {
            var sessionId = this.sessionId;
            // Like LogFileDownloadStart, this returns 0 when the call fails; the returned id is
            // what LogInstallationEnd expects.
            return this.SafeExecuteWebServiceCall(() => ProductVersionService.LogInstallationStart(userCredential, fileId, this.InstallerCollectionId, installationAction, InstallationConfigurationType, licenseType, sessionId));
        }

        public virtual void LogInstallationEnd(int installationId)
        {
            var sessionId = this.sessionId;
            this.SafeExecuteWebServiceCall(() => ProductVersionService.LogInstallationEnd(sessionId, installationId));
        }

	    public virtual SignupStatus SignUp(UserInfo user)
	    {
            // DownloadsService calls use the same exception mapping as the WCF calls. Any
            // ConnectivityException built on the way still carries the WCF client's endpoint URI,
            // not the downloads service URL.
            return this.ExecuteWebServiceCall(() => this.DownloadsService.SignUp(user));
	    }

        public virtual void SetCurrentUser(string username, string password)
        {
            this.ExecuteWebServiceCall(() => this.DownloadsService.SetUser(username, password));
        }

        public virtual void SetCurrentUser(string authorizationCode, string redirectUri, string provider)
        {
            this.ExecuteWebServiceCall(() => this.DownloadsService.SetUser(authorizationCode, redirectUri, provider));
        }

	    public virtual bool CheckIsRefreshTokenValid(string refreshToken)
	    {
	        // Any failure makes this return false, so an unreachable service makes the token look
	        // invalid.
	        return this.SafeExecuteWebServiceCall(() => this.DownloadsService.CheckIsRefreshTokenValid(refreshToken));
	    }

        public virtual DownloadsInstallerInfo GetInstallerCollectionNew(string installerCollectionCode)
        {
            return this.ExecuteWebServiceCall(() => this.DownloadsService.GetAvailableProducts(installerCollectionCode));
        }

        public virtual Release[] GetPublicDownloads(string[] productCodes)
        {
            return this.ExecuteWebServiceCall(() => this.DownloadsService.GetPublicDownloads(productCodes));
        }

        public virtual Release[] GetPublicDownloads(string[] productCodes, string[] fileTags)
        {
            return this.ExecuteWebServiceCall(() => this.DownloadsService.GetPublicDownloads(productCodes, fileTags));
        }

        public virtual Release[] GetPurchasedDownloads(string[] productCodes)
        {
    	    return this.ExecuteWebServiceCall(() => this.DownloadsService.GetPurchasedDownloads(productCodes));
        }

        public virtual string GetFileLocation(DownloadOptionFile file)
        {
            return this.ExecuteWebServiceCall(() => this.DownloadsService.GetFileLocation(file));
        }

	    public virtual string GetUnsecureFileLocation(DownloadOptionFile file)
	    {
	        return this.ExecuteWebServiceCall(() => this.DownloadsService.GetUnsecureFileLocation(file));
	    }

        public virtual JObject CreateLicense(DownloadOptionFile file)
        {
            var sessionId = this.sessionId;
            // On failure this returns null, and LogCreateLicenseError reports a
            // CreateLicenseFailed metric with the file's details.
            return this.SafeExecuteWebServiceCall(() => this.DownloadsService.CreateLicense(file, sessionId), file);
            // return null so that it does not break the product installation
        }

        public virtual void LogSessionStartAsync(Guid sessionId, DownloadsInstallerInfo productInfo, Guid machineId, string machineThumbprint)
        {
            SessionStart sessionStart = new SessionStart(productInfo, machineId, machineThumbprint);
            // Stored before queuing, so calls made right after this method use the new id even
            // though the start event may not have been sent yet.
            this.sessionId = sessionId;
            this.ExecuteWebServiceCallAsync(() => this.DownloadsService.LogSessionStart(sessionStart, sessionId), sessionStart);
        }

        public virtual void LogSessionEnd(string status)
        {
            var sessionId = this.sessionId;
            SessionEnd sessionEnd = new SessionEnd(status);
            // Synchronous variant: it waits for the service, swallows failures and reports them as
            // an EventError metric.
            this.SafeExecuteWebServiceCall(() => this.DownloadsService.LogSessionEnd(sessionEnd, sessionId), sessionEnd);
        }

        public virtual void LogSessionEndAsync(string status)
        {
            var sessionId = this.sessionId;
            SessionEnd sessionEnd = new SessionEnd(status);
            // Returns at once while the call runs on the thread pool. A failure that outlasts
            // RetryHandler is reported through LogEventError.
            this.ExecuteWebServiceCallAsync(() => this.DownloadsService.LogSessionEnd(sessionEnd, sessionId), sessionEnd);
        }

        public void LogUserSelectionAsync(ProductSelection[] productSelections)
        {
            var sessionId = this.sessionId;
            UserSelection userSelection = new UserSelection(productSelections);
            this.ExecuteWebServiceCallAsync(() => this.DownloadsService.LogUserSelection(userSelection, sessionId), userSelection);
        }

        public void LogUserAuthenticationAsync(string authenticationType)
        {
            var sessionId = this.sessionId;
            UserAuthentication userAuth = new UserAuthentication(authenticationType);
            this.ExecuteWebServiceCallAsync(() => this.DownloadsService.LogUserAuthentication(userAuth, sessionId), userAuth);
        }

        public void LogUserCancelation(string stepName, int stepNumber)
        {
            var sessionId = this.sessionId;
            UserCancelation userCancelation = new UserCancelation(stepName, stepNumber);
            // Synchronous counterpart of LogUserCancelationAsync; failures are swallowed and
            // reported as EventError.
            this.SafeExecuteWebServiceCall(() => this.DownloadsService.LogUserCancelation(userCancelation, sessionId), userCancelation);
        }

        public void LogUserCancelationAsync(string stepName, int stepNumber)
        {
            var sessionId = this.sessionId;
            UserCancelation userCancelation = new UserCancelation(stepName, stepNumber);
            this.ExecuteWebServiceCallAsync(() => this.DownloadsService.LogUserCancelation(userCancelation, sessionId), userCancelation);
        }

        public void LogFileDownloadStartAsync(DownloadOptionFile downloadFile)
        {
            var sessionId = this.sessionId;
            DownloadStart downloadStart = new DownloadStart(downloadFile);
            this.ExecuteWebServiceCallAsync(() => this.DownloadsService.LogDownloadStart(downloadStart, sessionId), downloadStart);
        }

        public void LogFileDownloadEndAsync(DownloadOptionFile downloadFile, string status, int elapsedSeconds)
        {
            var sessionId = this.sessionId;
            DownloadEnd downloadEnd = new DownloadEnd(downloadFile, status, elapsedSeconds);
            this.ExecuteWebServiceCallAsync(() => this.DownloadsService.LogDownloadEnd(downloadEnd, sessionId), downloadEnd);
        }

        public void LogInstallationStartAsync(DownloadOptionFile downloadFile)
        {
            var sessionId = this.sessionId;
            InstallationStart installationStart = new InstallationStart(downloadFile);
            this.ExecuteWebServiceCallAsync(() => this.DownloadsService.LogInstallationStart(installationStart, sessionId), installationStart);
        }

        public void LogInstallationEndAsync(DownloadOptionFile downloadFile, JObject licenseInfo, string status, int elapsedSeconds)
        {
            var sessionId = this.sessionId;
            InstallationEnd installationEnd = new InstallationEnd(downloadFile, licenseInfo, status, elapsedSeconds);
            this.ExecuteWebServiceCallAsync(() => this.DownloadsService.LogInstallationEnd(installationEnd, sessionId), installationEnd);
        }

        public void LogFinalAction(string finalActionType)
        {
            var sessionId = this.sessionId;
            FinalAction finalActionEvent = new FinalAction(finalActionType);
            // Despite having no Async suffix, this is queued on the thread pool like the other
            // Async logging methods.
            this.ExecuteWebServiceCallAsync(() => this.DownloadsService.LogFinalAction(finalActionEvent, sessionId), finalActionEvent);
        }

        public virtual void LogStepTimingAsync(string stepName, int stepNumber, int visitNumber, double time)
	    {
            var sessionId = this.sessionId;
            StepTiming stepTimingEvent = new StepTiming(stepName, stepNumber, visitNumber, time);
            this.ExecuteWebServiceCallAsync(() => this.DownloadsService.LogStepTiming(stepTimingEvent, sessionId), stepTimingEvent);
	    }

        public virtual void ReportMetricsAsync(string metricsType, IDictionary<string, object> payload)
        {
            Guid sessionId = this.sessionId;
            // Uses the no-op error logger, so a failure that outlasts RetryHandler is dropped
            // without a report. Individual retries are still reported through
            // LogServiceCallRetryAsync.
            this.ExecuteAsync(delegate
            {
                RetryHandler.Execute(() => this.DownloadsService.ReportMetrics(metricsType, payload, sessionId), LogServiceCallRetryAsync);
            });
        }

        public virtual void ReportMetrics(string metricsType, IDictionary<string, object> payload)
        {
            Guid sessionId = this.sessionId;
            // Synchronous, with a single RetryHandler layer from SafeExecuteWebServiceCall;
            // failures are swallowed.
            this.SafeExecuteWebServiceCall(() => this.DownloadsService.ReportMetrics(metricsType, payload, sessionId));
        }

        public virtual void ReportError(string errorType, IDictionary<string, object> payload)
        {
            Guid sessionId = this.sessionId;
            // The inner RetryHandler runs inside SafeExecuteWebServiceCall's own RetryHandler, so
            // the retry sequences nest: each outer attempt runs a full inner sequence before the
            // outer one counts a failure.
            this.SafeExecuteWebServiceCall(delegate
            {
                RetryHandler.Execute(() => this.DownloadsService.ReportError(errorType, payload, sessionId), LogServiceCallRetryAsync);
            });
        }

        public virtual void ReportErrorAsync(string errorType, IDictionary<string, object> payload)
        {
            Guid sessionId = this.sessionId;
            this.ExecuteAsync(delegate
            {
                RetryHandler.Execute(() => this.DownloadsService.ReportError(errorType, payload, sessionId), LogServiceCallRetryAsync);
            });
        }

        private T ExecuteWebServiceCall<T>(Func<T> webServiceCall)
        {
            // The closure writes this variable. If the first attempt fails and
            // HandleConnectivityException re-runs the same Action successfully, that run writes
            // here too, so the successful attempt's value is returned.
            T result = default(T);

            this.ExecuteWebServiceCall(() =>
            {
                result = webServiceCall.Invoke();
            });

            return result;
        }

        private T SafeExecuteWebServiceCall<T>(Func<T> webServiceCall)
        {
            T result = default(T);

            // If every attempt fails, result stays default(T): null for references, 0 for int,
            // false for bool.
            this.SafeExecuteWebServiceCall(() =>
            {
                result = webServiceCall.Invoke();
            });

            return result;
        }

        private T SafeExecuteWebServiceCall<T>(Func<T> webServiceCall, DownloadOptionFile file)
        {
            T result = default(T);

            // Any failure goes to LogCreateLicenseError with this file, and the caller gets
            // default(T).
            this.SafeExecuteWebServiceCall(() =>
            {
                result = webServiceCall.Invoke();
            }, file);

            return result;
        }

        private void ExecuteWebServiceCall(Action webServiceCall)
        {
            try
            {
                // RetryHandler re-invokes the call by its own rules and passes each attempt number
                // and exception to LogServiceCallRetryAsync. Only exceptions it lets out reach the
                // catch blocks below.
                RetryHandler.Execute(webServiceCall, LogServiceCallRetryAsync);
            }
            catch (FaultException<string> ex)
            {
                // FaultException<string> and FaultException are caught before
                // CommunicationException because FaultException derives from it. In another order,
                // service-side faults would be treated as connectivity failures and offered for
                // retry.
                throw new DataAccessFaultException(ServiceExceptionMessage, ex);
            }
            catch (FaultException ex)
            {
                throw new DataAccessFaultException(ServiceExceptionMessage, ex);
            }
            catch (CommunicationException e)
            {
                // Either re-runs the whole call recursively or throws ConnectivityException; it
                // returns normally only when a retry succeeds.
                this.HandleConnectivityException(e, webServiceCall);
            }
            catch (TimeoutException e)
            {
                this.HandleConnectivityException(e, webServiceCall);
            }
            catch (Exception e)
            {
                // Everything else, including exceptions from DownloadsService calls and from
                // argument evaluation inside the lambda, goes to HandleException.
                this.HandleException(e, webServiceCall);
            }
        }

        private void SafeExecuteWebServiceCall(Action webServiceCall)
        {
            try
            {
                // The bare catch also swallows non-CLS exceptions, so this method never throws.
                RetryHandler.Execute(webServiceCall, LogServiceCallRetryAsync);
            }
            catch
            {
                // Do not interrupt the program, return default value of the function
                // For example in the case of session tracking we don't want to fail
            }
        }

        private void SafeExecuteWebServiceCall(Action webServiceCall, DownloadOptionFile file)
        {
            try
            {
                RetryHandler.Execute(webServiceCall, LogServiceCallRetryAsync);
            }
            catch (Exception ex)
            {
                // The file's details let the failure metric identify which artifact had no license
                // created.
                LogCreateLicenseError(ex, file);
                // cannot do anything - do not break the execution of the program.
                // The license is not needed for trial products, so no need to show an error to the user
            }
        }

        private void SafeExecuteWebServiceCall(Action webServiceCall, ILogEvent logEvent)
        {
            try
            {
                RetryHandler.Execute(webServiceCall, LogServiceCallRetryAsync);
            }
            catch (Exception e)
            {
                // Reports the failed event's type as an EventError metric instead of rethrowing.
                LogEventError(e, logEvent);
            }
        }

        private void ExecuteWebServiceCallAsync(Action webServiceCall, ILogEvent logEvent)
        {
            // Errors that outlast RetryHandler reach LogEventError on the pool thread, together
            // with the event that failed.
            this.ExecuteAsync(() =>
                RetryHandler.Execute(webServiceCall, LogServiceCallRetryAsync), LogEventError, logEvent);
        }

        private void HandleConnectivityException(Exception e, Action webServiceCall)
        {
            // WebExceptionOccurred subscribers decide here. With no subscriber,
            // ShouldRetryWebServiceCall returns false and the exception is converted immediately.
            if (this.ShouldRetryWebServiceCall(e))
            {
                // Increment reries attempt count.
                ProductVersionServiceWrapper.connectivityIssuesRetryAttemptCount++;

                // Run service call again.
                this.ExecuteWebServiceCall(webServiceCall);
            }
            else
            {
                // Example: two approved retries followed by a declined one give the message with
                // count 2, and the static count then returns to 0.
                string exceptionMessage = string.Format(ConnectivityExceptionMessage, ProductVersionServiceWrapper.connectivityIssuesRetryAttemptCount);

                // Reset attempts count to its initial value.
                ProductVersionServiceWrapper.connectivityIssuesRetryAttemptCount = 0;

                // The endpoint is read through Instance from the WCF client, whichever service the
                // failed call went to.
                string uri = ProductVersionServiceWrapper.Instance.ProductVersionService.ChannelFactory.Endpoint.Address.Uri.ToString();

                throw new ConnectivityException(exceptionMessage, uri, e);
            }
        }

        private void HandleException(Exception e, Action webServiceCall)
        {
            // Unlike CommunicationException and TimeoutException WebExceptions fail as generic exceptions as they are not wrapped.
            // Note we are not checking for ConnectivityException as all exceptions are wrapped in ConnectivityException in HandleConnectivityException.
            WebException webException = InnerExceptionSearcher.GetInnerWebException(e);
            // A WebException anywhere in the inner chain is routed to the connectivity path, so
            // subscribers can ask for a retry.
            if (webException != null)
            {
                // This is WebException so most probably it will be a ProtocolException or no internet connection or something like that. 
                this.HandleConnectivityException(e, webServiceCall);
            }
            else
            {
                // This is some unknown exception.
                string uri = ProductVersionServiceWrapper.Instance.ProductVersionService.ChannelFactory.Endpoint.Address.Uri.ToString();
                // Unknown failures are never retried; they go to the caller with the WCF endpoint
                // URI.
                throw new DataAccessException(ProductVersionServiceWrapper.ServiceExceptionMessage, uri, e);
            }
        }

        private bool ShouldRetryWebServiceCall(Exception e)
        {
            // A null delegate means there are no subscribers, and without one nothing can approve
            // a retry.
            if (this.WebExceptionOccurred == null)
                return false;

            var uri = ProductVersionServiceWrapper.Instance.ProductVersionService.ChannelFactory.Endpoint.Address.Uri.ToString();
            // This exception is only handed to subscribers for display or inspection; it is not
            // thrown here.
            var connectivityException = new ConnectivityException(
                ProductVersionServiceWrapper.ServiceExceptionMessage, 
                uri, 
                e);
            
            var connectivityArgs = new ErrorEventArgs(connectivityException);
            // Handlers run synchronously on the thread that made the service call, all receiving
            // the same args object. ShouldRetry is read after the last handler returns.
            this.WebExceptionOccurred(this, connectivityArgs);
            return connectivityArgs.ShouldRetry;
        }

        private void ExecuteAsync(Action action)
        {
            // No-op logger and null event, for actions that handle or ignore their own errors.
            this.ExecuteAsync(action, (e, l) => { }, null);
        }

        private void ExecuteAsync(Action action, Action<Exception, ILogEvent> errorLogger, ILogEvent logEvent)
        {
            // Fire-and-forget: the method returns before the action runs, and the caller has no
            // handle to wait on or to observe failures.
            ThreadPool.QueueUserWorkItem(delegate(object state)
            {
                try
                {
                    action.Invoke();
                }
                catch (Exception e)
                {
                    // This catch is required because an unhandled exception on a thread-pool
                    // thread terminates the process.
                    errorLogger.Invoke(e, logEvent);
                }
            });
        }

        private void LogCreateLicenseError(Exception e, DownloadOptionFile file)
        {
            try
            {
                // The empty catch below keeps a failure to report from escaping into the
                // SafeExecute path that called this.
                var eventPayload = PayloadFactory.GetFileArtifactPayload(file);
                eventPayload.Add("Exception", MetricsHelper.GetInnerMostExceptionMessage(e));
                this.ReportMetrics("CreateLicenseFailed", eventPayload);
            }
            catch
            {
            }
        }

        private void LogEventError(Exception e, ILogEvent logEvent)
        {
            try
            {
                // logEvent is never null here: every path that passes LogEventError also supplies
                // an event, and the one-argument ExecuteAsync uses a no-op logger instead.
                var eventPayload = new Dictionary<string, object> { { "EventType", logEvent.GetLogType() }, { "Exception", MetricsHelper.GetInnerMostExceptionMessage(e) } };
                this.ReportMetrics("EventError", eventPayload);
            }
            catch
            {
            }
        }

        private void LogServiceCallRetryAsync(int retryCount, Exception e)
        {
            // RetryHandler calls this for each retry with the attempt count and the exception that
            // caused it.
            var serviceCallRetryPayload = PayloadFactory.GetServiceCallRetryPayload(retryCount, e);
            // Read through Instance, so InitializeService must already have run. The id is copied
            // before queuing, like the event methods do.
            Guid sessionId = Instance.sessionId;
            // Sent once, outside RetryHandler, whose retries of this report would report themselves.
            Instance.ExecuteAsync(() => Instance.DownloadsService.ReportMetrics("ServiceCallRetry", serviceCallRetryPayload, sessionId));
        }
	}
}
