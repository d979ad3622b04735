/*
 * Wraps the generated ProductVersionServiceClient behind one shared, lazily created instance, so
 * that every service call carries the current SessionGuid and, where needed, InstallerCollectionId
 * and the assembly version. Both values are set by StartApplicationSession; calls made before it
 * runs send Guid.Empty and 0. Each public method passes a lambda to GetExecuteWebServiceCallResult
 * or ExecuteWebServiceCall. These turn service faults and other errors into
 * ProductVersionServiceException, and connection failures into either a retry or
 * ProductVersionServiceConnectivityException. A retry happens only for calls marked critical, and
 * only when a WebExceptionOccurred subscriber asks for one.
 */
using System;
using System.Net;
using System.ServiceModel;
using System.Threading;
using Telerik.CommonInstaller.ProductVersionService.Helpers;
using Telerik.WebSite.Data;
using Telerik.WebSite.Data.CustomDataObjects;
using Telerik.WebSite.DataContracts;
using Telerik.WebSite.DataContracts.InstallerCollection;
using Telerik.WebSite.DataContracts.Subscription;

namespace Telerik.CommonInstaller.ProductVersionService
{
    public class ProductVersionServiceWrapper
    {
        private static readonly string ConnectivityExceptionMessage = "Failed to connect to ProductVersionService.";

        private static readonly string ServiceExceptionMessage = "Failed to retrieve data from ProductVersionService.";

        private const string InstallationConfigurationTypeKey = "InstallationConfigurationType";

        /// <summary>
        /// This is the wrapper assembly's version in dotted form. The release, control panel and
        /// collection queries send it as the application version.
        /// </summary>
        private static readonly string ApplicationVersion = typeof(ProductVersionServiceWrapper).Assembly.GetName().Version.ToString();

        /// <summary>
        /// This is the backing field of Instance. It is created on first read and can be replaced
        /// through the internal setter.
        /// </summary>
        private static ProductVersionServiceWrapper instance;

        private ProductVersionServiceClient productVersionService;

        /// <summary>
        /// This is a per-wrapper cache of the storage probe result. The flag below makes the probe
        /// run at most once for this wrapper.
        /// </summary>
        private bool canAccessAmazon;

        private bool canAccessAmazonInitialized;

        private EventHandler<ErrorEventArgs> webExceptionOccurred;

        private ProductVersionServiceWrapper()
        {
        }

        /// <summary>
        /// These accessors update the delegate field without a lock. Each loop reads the current
        /// delegate, builds the combined or reduced one, and publishes it with CompareExchange only
        /// if no other thread changed the field in the meantime; otherwise it repeats with the
        /// newer value.
        /// </summary>
        public event EventHandler<ErrorEventArgs> WebExceptionOccurred
        {
            add
            {
                EventHandler<ErrorEventArgs> current = this.webExceptionOccurred;
                EventHandler<ErrorEventArgs> expected;
                do
                {
                    expected = current;
                    EventHandler<ErrorEventArgs> updated = (EventHandler<ErrorEventArgs>)Delegate.Combine(expected, value);
                    current = Interlocked.CompareExchange(ref this.webExceptionOccurred, updated, expected);
                }
                while (current != expected);
            }
            remove
            {
                EventHandler<ErrorEventArgs> current = this.webExceptionOccurred;
                EventHandler<ErrorEventArgs> expected;
                do
                {
                    expected = current;
                    EventHandler<ErrorEventArgs> updated = (EventHandler<ErrorEventArgs>)Delegate.Remove(expected, value);
                    current = Interlocked.CompareExchange(ref this.webExceptionOccurred, updated, expected);
                }
                while (current != expected);
            }
        }

        /// <summary>
        /// Creates the shared wrapper on first read and returns the same object afterwards, until
        /// code in this assembly replaces it through the setter.
        /// </summary>
        public static ProductVersionServiceWrapper Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = CreateProductVersionService();
                }
                return instance;
            }
            internal set
            {
                instance = value;
            }
        }

        /// <summary>
        /// Holds Guid.Empty until StartApplicationSession assigns a fresh value. It is passed with
        /// every service call in this class.
        /// </summary>
        public Guid SessionGuid { get; private set; }

        /// <summary>
        /// Holds the value returned by LogSessionStart, and 0 before that. LogInstallationStart,
        /// CreateLicense and VerifySelectedProductsAccess send it.
        /// </summary>
        public int InstallerCollectionId { get; private set; }

        public InstallationConfigurationTypes InstallationConfigurationType
        {
            get
            {
                // The setting is read on every access. A missing key makes Enum.Parse throw
                // ArgumentNullException, and a value naming no member throws ArgumentException.
                // The match is case-sensitive, and a numeric string is also accepted.
                string value = System.Configuration.ConfigurationManager.AppSettings[InstallationConfigurationTypeKey];
                InstallationConfigurationTypes installationConfigurationTypes = (InstallationConfigurationTypes)Enum.Parse(typeof(InstallationConfigurationTypes), value);
                return installationConfigurationTypes;
            }
        }

        /// <summary>
        /// Runs the storage probe at most once per wrapper through a new
        /// AmazonConnectionTestHelper, so the first read can block for that helper's 30-second
        /// request timeout. Only GetControlPanelLatestRelease reads this property; the other
        /// methods take canAccessAmazon from their caller.
        /// </summary>
        public bool CanAccessAmazon
        {
            get
            {
                if (!this.canAccessAmazonInitialized)
                {
                    this.canAccessAmazonInitialized = true;
                    this.canAccessAmazon = new AmazonConnectionTestHelper().CanAccessAmazon;
                }
                return this.canAccessAmazon;
            }
        }

        /// <summary>
        /// The client is created on first use by ProductVersionServiceBuilder. The property is
        /// virtual and settable, so another client can be supplied.
        /// </summary>
        protected virtual ProductVersionServiceClient ProductVersionService
        {
            get
            {
                if (this.productVersionService == null)
                {
                    this.productVersionService = CreateProductVersionServiceClient();
                }
                return this.productVersionService;
            }
            set
            {
                this.productVersionService = value;
            }
        }

        public void StartApplicationSession(string collectionCode, Guid machineGuid)
        {
            this.SessionGuid = Guid.NewGuid();
            // The session GUID is assigned before the call so that the lambda sends the new value.
            // LogSessionStart runs as critical, so a subscriber can have its connection failures
            // retried.
            this.InstallerCollectionId = this.GetExecuteWebServiceCallResult(() => this.ProductVersionService.LogSessionStart(machineGuid, this.SessionGuid, this.InstallationConfigurationType, collectionCode));
        }

        public void EndApplicationSession(InstallerEndReasonType endReason)
        {
            // This call is non-critical, as are LogFileDownloadStart, LogFileDownloadEnd,
            // CreateLicense, LogInstallationStart and VerifySelectedProductsAccess. A connection
            // failure in any of them throws ProductVersionServiceConnectivityException at once,
            // without raising WebExceptionOccurred.
            this.ExecuteWebServiceCall(delegate
            {
                this.ProductVersionService.LogSessionEnd(this.SessionGuid, endReason);
            }, false);
        }

        public virtual UserCredential GetUserCredential(UserCredential userCredential)
        {
            UserCredential verifiedUserCredential = this.GetExecuteWebServiceCallResult(() => this.ProductVersionService.Authenticate(userCredential, this.SessionGuid));
            // A null result from Authenticate is returned unchanged. Otherwise the returned
            // credential is marked as remembered and its password is replaced with an empty
            // string.
            if (verifiedUserCredential != null)
            {
                verifiedUserCredential.IsRemembered = true;
                verifiedUserCredential.Password = string.Empty;
            }
            return verifiedUserCredential;
        }

        public virtual UserRegistrationResult RegisterNewUser(string firstName, string lastName, string email, string country, string company)
        {
            return this.GetExecuteWebServiceCallResult(() => this.ProductVersionService.RegisterNewUser(firstName, lastName, email, country, company, this.SessionGuid));
        }

        public virtual UserRegistrationResult RegisterNewUserWithPhone(string firstName, string lastName, string email, string country, string company, string phone)
        {
            return this.GetExecuteWebServiceCallResult(() => this.ProductVersionService.RegisterNewUserWithPhone(firstName, lastName, email, country, company, phone, this.SessionGuid));
        }

        public virtual UserRegistrationResult RegisterNewUserWithPhoneAndState(string firstName, string lastName, string email, string country, string state, string company, string phone)
        {
            return this.GetExecuteWebServiceCallResult(() => this.ProductVersionService.RegisterNewUserWithPhoneAndState(firstName, lastName, email, country, state, company, phone, this.SessionGuid));
        }

        public virtual InstallerDownloadInfo[] GetInstallerReleases(string version, string productCode, UserCredential user, Configuration configuration, bool canAccessAmazon)
        {
            return this.GetExecuteWebServiceCallResult(() => this.ProductVersionService.GetInstallerReleasesByProductVersion(productCode, canAccessAmazon, user, ApplicationVersion, configuration, version, this.SessionGuid));
        }

        public virtual ProductVersionWithLicense[] GetVersions(UserCredential user)
        {
            return this.GetExecuteWebServiceCallResult(() => this.ProductVersionService.GetVersions(user, this.SessionGuid));
        }

        public virtual SubscriptionRemainder[] GetSubscriptionRemaindersFromInstaller(UserCredential user, TimeSpan passOffset, TimeSpan futureOffset)
        {
            return this.GetExecuteWebServiceCallResult(() => this.ProductVersionService.GetSubscriptionRemaindersFromInstaller(user, passOffset, futureOffset, this.SessionGuid));
        }

        public int LogFileDownloadStart(int productFileId, int clientId, bool canAccessAmazon)
        {
            return this.GetExecuteWebServiceCallResult(() => this.ProductVersionService.LogFileDownloadStartFromInstaller(productFileId, clientId, canAccessAmazon, this.SessionGuid), false);
        }

        public void LogFileDownloadEnd(int downloadId, int productFileId, int clientId, bool canAccessAmazon)
        {
            this.ExecuteWebServiceCall(delegate
            {
                this.ProductVersionService.LogFileDownloadEndFromInstallerV2(downloadId, productFileId, clientId, canAccessAmazon, this.SessionGuid);
            }, false);
        }

        public virtual void CreateLicense(int productFileId, int clientId, FileType fileType, LicenseType licenseType)
        {
            this.ExecuteWebServiceCall(delegate
            {
                // The configuration sent is always Configuration.Trial, whatever fileType and
                // licenseType the caller passes. The collection id comes from the started session.
                this.ProductVersionService.CreateLicenseFromInstaller(productFileId, clientId, fileType, Configuration.Trial, this.InstallerCollectionId, this.SessionGuid, licenseType);
            }, false);
        }

        public virtual ControlPanelReleaseInfo GetControlPanel(UserCredential userCredential, bool canAccessAmazon)
        {
            return this.GetExecuteWebServiceCallResult(() => this.ProductVersionService.GetControlPanelLatestRelease(canAccessAmazon, userCredential, ApplicationVersion, this.SessionGuid));
        }

        public virtual InstallerCollectionProxy GetInstallerCollection(string installerCollectionCode)
        {
            return this.GetExecuteWebServiceCallResult(() => this.ProductVersionService.GetProductsByInstallerCollection(installerCollectionCode, this.SessionGuid, ApplicationVersion));
        }

        public int LogInstallationStart(UserCredential userCredential, int fileId, InstallationAction installationAction, LicenseType licenseType)
        {
            return this.GetExecuteWebServiceCallResult(() => this.ProductVersionService.LogInstallationStart(userCredential, fileId, this.InstallerCollectionId, installationAction, this.InstallationConfigurationType, licenseType, this.SessionGuid), false);
        }

        public void LogInstallationEnd(int installationId)
        {
            // This uses the default critical mode, unlike LogInstallationStart, so a subscriber
            // can have a failed end log retried.
            this.ExecuteWebServiceCall(delegate
            {
                this.ProductVersionService.LogInstallationEnd(this.SessionGuid, installationId);
            });
        }

        public virtual void VerifySelectedProductsAccess(PairOfProductCodeWithClientCollectionProductSelectionType[] productInfos)
        {
            this.ExecuteWebServiceCall(delegate
            {
                this.ProductVersionService.VerifySelectedProductsAccess(this.InstallerCollectionId, productInfos, this.SessionGuid);
            }, false);
        }

        public virtual bool CheckIsClientPending(string email)
        {
            return this.GetExecuteWebServiceCallResult(() => this.ProductVersionService.IsClientPending(email, this.SessionGuid));
        }

        public UserRegistrationResult LinkPendingClientWithNonExistingClient(string pendingEmail, string firstName, string lastName, string newEmail, string company, string country)
        {
            // The service takes country before company, the reverse of this method's parameter
            // order. The status is fixed to ClientStatus.Not_Existing.
            return this.GetExecuteWebServiceCallResult(() => this.ProductVersionService.LinkClientWithNonExistingClient(pendingEmail, firstName, lastName, newEmail, country, company, ClientStatus.Not_Existing, this.SessionGuid));
        }

        public void LinkPendingClientWithExistingClient(string pendingEmail, string existingEmail, string existingPassword)
        {
            this.ExecuteWebServiceCall(delegate
            {
                // The status is fixed to ClientStatus.Active, and the existing client's password
                // is forwarded as given.
                this.ProductVersionService.LinkClientWithExistingClient(pendingEmail, existingEmail, existingPassword, ClientStatus.Active, this.SessionGuid);
            });
        }

        public ClientStatus GetClientStatus(string pendingEmail, string newEmail)
        {
            return this.GetExecuteWebServiceCallResult(() => this.ProductVersionService.GetClientStatus(pendingEmail, newEmail, this.SessionGuid));
        }

        public void ResendRegistrationEmail(string email)
        {
            this.ExecuteWebServiceCall(delegate
            {
                this.ProductVersionService.ResendRegistrationEmail(email, this.SessionGuid);
            });
        }

        public ControlPanelReleaseInfo GetControlPanelLatestRelease(UserCredential user, string applicationVersion)
        {
            // Unlike GetControlPanel, this takes the version from the caller and the storage flag
            // from the cached CanAccessAmazon probe.
            return this.GetExecuteWebServiceCallResult(() => this.ProductVersionService.GetControlPanelLatestRelease(this.CanAccessAmazon, user, applicationVersion, this.SessionGuid));
        }

        public virtual void AuthenticatePendingUser(UserCredential user)
        {
            this.ExecuteWebServiceCall(() => this.ProductVersionService.AuthenticatePendingUser(user, this.SessionGuid));
        }

        private static ProductVersionServiceClient CreateProductVersionServiceClient()
        {
            return ProductVersionServiceBuilder.CreateProductVersionServiceClient();
        }

        private static ProductVersionServiceWrapper CreateProductVersionService()
        {
            ProductVersionServiceWrapper result = new ProductVersionServiceWrapper();
            return result;
        }

        private T GetExecuteWebServiceCallResult<T>(Func<T> webServiceCall, bool isCritical = true)
        {
            // The lambda stores the call's value in the captured result. Every failure ends either
            // in an exception or in a retry that assigns result again, so default(T) never stands
            // in for a failed call.
            T result = default(T);
            this.ExecuteWebServiceCall(delegate
            {
                result = webServiceCall();
            }, isCritical);
            return result;
        }

        private void ExecuteWebServiceCall(Action webServiceCall, bool isCritical = true)
        {
            try
            {
                webServiceCall();
            }
            catch (FaultException<string> ex)
            {
                throw new ProductVersionServiceException(ex.Detail);
            }
            catch (FaultException ex)
            {
                throw new ProductVersionServiceException(ServiceExceptionMessage, ex);
            }
            catch(WebException ex)
            {
                this.HandleConnectivityException(ex, isCritical, webServiceCall);
            }
            catch(CommunicationException ex)
            {
                this.HandleConnectivityException(ex, isCritical, webServiceCall);
            }
            catch(TimeoutException ex)
            {
                this.HandleConnectivityException(ex, isCritical, webServiceCall);
            }
            catch (Exception ex)
            {
                throw new ProductVersionServiceException(ServiceExceptionMessage, ex);
            }
        }

        /// <summary>
        /// A retry runs the same delegate again in critical mode. A further connectivity failure
        /// asks the subscribers again, so retries continue for as long as they set ShouldRetry. A
        /// declined or non-critical failure is wrapped, with the original kept as the inner
        /// exception.
        /// </summary>
        private void HandleConnectivityException(Exception ex, bool isCritical, Action webServiceCall)
        {
            if (isCritical && this.ShouldRetryWebServiceCall(ex))
            {
                this.ExecuteWebServiceCall(webServiceCall, true);
                return;
            }

            throw new ProductVersionServiceConnectivityException(ConnectivityExceptionMessage, ex);
        }

        /// <summary>
        /// With no subscribers the answer is no. All subscribers receive the same ErrorEventArgs,
        /// and ShouldRetry is read only after the whole invocation list has run, so the last value
        /// written decides.
        /// </summary>
        private bool ShouldRetryWebServiceCall(Exception ex)
        {
            if (this.webExceptionOccurred == null)
            {
                return false;
            }
            ErrorEventArgs errorEventArgs = new ErrorEventArgs(ex);
            this.webExceptionOccurred(this, errorEventArgs);
            return errorEventArgs.ShouldRetry;
        }
    }
}
