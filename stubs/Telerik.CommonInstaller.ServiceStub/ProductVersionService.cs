// Stand-in for the vendor's SOAP ProductVersionService (the contract of DataAccess's generated client):
// answers from the catalogue and the shared state, and records every call.
using System;
using System.Linq;
using System.Net;
using System.ServiceModel;
using Telerik.CommonInstaller.DataAccess;
using Telerik.WebSite.Data;
using Telerik.WebSite.Data.CustomDataObjects;
using Telerik.WebSite.DataContracts;
using Telerik.WebSite.DataContracts.InstallerCollection;
using Telerik.WebSite.DataContracts.Subscription;

namespace Telerik.CommonInstaller.ServiceStub
{
    /// <summary>
    /// The SOAP service; one instance serves every call.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class ProductVersionService : IProductVersionService
    {
        /// <summary>
        /// The control panel's product code, as the installer's ProductService names it.
        /// </summary>
        private const string ControlPanelProductCode = "CP";

        private readonly ServiceState state;

        public ProductVersionService(ServiceState state)
        {
            this.state = state;
        }

        private Catalogue Catalogue
        {
            get { return this.state.Catalogue; }
        }

        public int LogSessionStart(Guid machineGuid, Guid sessionGuid, InstallationConfigurationTypes installationConfigurationType, string collectionCode)
        {
            var collection = this.Catalogue.FindCollection(collectionCode) ?? throw Fault("Unknown installer collection " + collectionCode);
            this.state.Record("LogSessionStart", new { MachineGuid = machineGuid, SessionGuid = sessionGuid, InstallationConfigurationType = installationConfigurationType.ToString(), CollectionCode = collectionCode, CollectionId = collection.Id });
            return collection.Id;
        }

        public void LogSessionEnd(Guid sessionGuid, InstallerEndReasonType endReason)
        {
            this.state.Record("LogSessionEnd", new { SessionGuid = sessionGuid, EndReason = endReason.ToString() });
        }

        public UserCredential Authenticate(UserCredential userCredential, Guid sessionGuid)
        {
            var user = this.SignIn(userCredential);
            this.state.Record("Authenticate", new { SessionGuid = sessionGuid, Name = userCredential?.Name, Success = user != null });
            return user == null ? null : new UserCredential { Name = user.Email, HashedKey = user.HashedKey, IsRemembered = userCredential.IsRemembered };
        }

        public void AuthenticatePendingUser(UserCredential userCredential, Guid sessionGuid)
        {
            var user = this.SignIn(userCredential);
            this.state.Record("AuthenticatePendingUser", new { SessionGuid = sessionGuid, Name = userCredential?.Name, Success = user != null && user.Status == "Pending" });
            if (user == null || user.Status != "Pending")
            {
                throw Fault("The user is not a pending user with these credentials.");
            }
        }

        public UserRegistrationResult RegisterNewUser(string firstName, string lastName, string email, string country, string company, Guid sessionGuid)
        {
            return this.RegisterNewUserWithPhoneAndState(firstName, lastName, email, country, null, company, null, sessionGuid);
        }

        public UserRegistrationResult RegisterNewUserWithPhone(string firstName, string lastName, string email, string country, string company, string phone, Guid sessionGuid)
        {
            return this.RegisterNewUserWithPhoneAndState(firstName, lastName, email, country, null, company, phone, sessionGuid);
        }

        public UserRegistrationResult RegisterNewUserWithPhoneAndState(string firstName, string lastName, string email, string country, string state, string company, string phone, Guid sessionGuid)
        {
            var user = this.state.AddPendingUser(new CatalogueUser { Email = email, FirstName = firstName, LastName = lastName, Country = country, Company = company, Phone = phone }, null);
            this.state.Record("RegisterNewUser", new { SessionGuid = sessionGuid, Email = email, FirstName = firstName, LastName = lastName, Country = country, State = state, Company = company, Phone = phone, Success = user != null });
            return RegistrationResult(user, email);
        }

        public bool IsClientPending(string email, Guid sessionGuid)
        {
            var user = this.state.FindUser(email);
            this.state.Record("IsClientPending", new { SessionGuid = sessionGuid, Email = email });
            return user != null && user.Status == "Pending";
        }

        public ClientStatus GetClientStatus(string pendingEmail, string newEmail, Guid sessionGuid)
        {
            this.state.Record("GetClientStatus", new { SessionGuid = sessionGuid, PendingEmail = pendingEmail, NewEmail = newEmail });
            var user = this.state.FindUser(newEmail);
            return user == null ? ClientStatus.NotExisting : (ClientStatus)Enum.Parse(typeof(ClientStatus), user.Status);
        }

        public void ResendRegistrationEmail(string email, Guid sessionGuid)
        {
            var user = this.state.FindUser(email);
            if (user == null || user.Status != "Pending")
            {
                throw Fault("There is no pending account for " + email + ".");
            }

            this.state.Record("ActivationEmail", new { Email = email, Template = (string)null, Resent = true });
        }

        /// <summary>
        /// Moves the pending account, with its password and licences, to a new e-mail address.
        /// </summary>
        public UserRegistrationResult LinkClientWithNonExistingClient(string pendingEmail, string firstName, string lastName, string newEmail, string country, string company, ClientStatus newClientStatus, Guid sessionGuid)
        {
            var pendingUser = this.FindPendingUser(pendingEmail);
            var user = this.state.AddPendingUser(new CatalogueUser { Email = newEmail, Password = pendingUser.Password, FirstName = firstName, LastName = lastName, Country = country, Company = company, Licenses = pendingUser.Licenses }, null);
            if (user != null)
            {
                this.state.RemoveUser(pendingUser);
            }

            this.state.Record("LinkClientWithNonExistingClient", new { SessionGuid = sessionGuid, PendingEmail = pendingEmail, NewEmail = newEmail, Success = user != null });
            return RegistrationResult(user, newEmail);
        }

        /// <summary>
        /// Joins the pending account to an existing one whose password is given: the pending
        /// account's licences pass to it.
        /// </summary>
        public void LinkClientWithExistingClient(string pendingEmail, string existingEmail, string existingPassword, ClientStatus existingClientStatus, Guid sessionGuid)
        {
            var pendingUser = this.FindPendingUser(pendingEmail);
            var existingUser = this.state.SignIn(existingEmail, existingPassword, null) ?? throw Fault("The e-mail or password of the existing account is wrong.");
            existingUser.Licenses.AddRange(pendingUser.Licenses);
            this.state.RemoveUser(pendingUser);
            this.state.Record("LinkClientWithExistingClient", new { SessionGuid = sessionGuid, PendingEmail = pendingEmail, ExistingEmail = existingEmail });
        }

        /// <summary>
        /// The collection's products, each with its newest public release.
        /// </summary>
        public InstallerCollectionProxy GetProductsByInstallerCollection(string installerCollectionCode, Guid sessionGuid, string applicationVersion)
        {
            var collection = this.Catalogue.FindCollection(installerCollectionCode) ?? throw Fault("Unknown installer collection " + installerCollectionCode);
            this.state.Record("GetProductsByInstallerCollection", new { SessionGuid = sessionGuid, CollectionCode = installerCollectionCode, ApplicationVersion = applicationVersion });

            var products = from code in collection.Products
                           let product = this.Catalogue.FindProduct(code)
                           let release = this.Catalogue.ReleasesOf(code).FirstOrDefault(r => !r.IsPurchased)
                           where product != null && release != null
                           select new InstallerProductProxy
                           {
                               Checked = product.Selected,
                               ProductCode = product.ProductCode,
                               ProductDisplayname = product.Name,
                               ProductGroup = (string)product.AdditionalInfo["ProductGroup"],
                               SuggestedProductCodes = product.SuggestedProductCodes.ToArray(),
                               ProductVersionWithLicense = this.ToProductVersion(release)
                           };

            return new InstallerCollectionProxy { CollectionId = collection.Id, CollectionPublicName = collection.Name, Products = products.ToArray() };
        }

        /// <summary>
        /// Every purchased release that the user's licences cover; none for no user.
        /// </summary>
        public ProductVersionWithLicense[] GetVersions(UserCredential userCredential, Guid sessionGuid)
        {
            var user = this.SignInOrFault(userCredential);
            this.state.Record("GetVersions", new { SessionGuid = sessionGuid, Name = user?.Email });
            return this.Catalogue.Releases.Where(r => r.IsPurchased && CatalogueUser.MayHave(user, r)).Select(this.ToProductVersion).ToArray();
        }

        /// <summary>
        /// The download addresses of the files of the product's release with that version: the
        /// purchased release when the user is licensed for it, else the public one.
        /// </summary>
        public InstallerDownloadInfo[] GetInstallerReleasesByProductVersion(string productCode, bool canAccessAmazon, UserCredential userCredential, string applicationVersion, Configuration configuration, string version, Guid sessionGuid)
        {
            var user = this.SignInOrFault(userCredential);
            var releases = this.Catalogue.ReleasesOf(productCode).Where(r => string.Equals(r.Version, version, StringComparison.OrdinalIgnoreCase)).ToList();
            var release = releases.FirstOrDefault(r => r.IsPurchased && CatalogueUser.MayHave(user, r)) ?? releases.FirstOrDefault(r => !r.IsPurchased);
            this.state.Record("GetInstallerReleasesByProductVersion", new { SessionGuid = sessionGuid, ProductCode = productCode, Version = version, CanAccessAmazon = canAccessAmazon, Configuration = configuration.ToString(), Name = user?.Email, ReleaseId = release?.ReleaseId });
            if (release == null && releases.Any())
            {
                throw Fault("No licence for " + productCode + " " + version + ".");
            }

            return release == null ? new InstallerDownloadInfo[0] : release.Files.Select(f => this.ToDownloadInfo(f, user)).ToArray();
        }

        public ControlPanelReleaseInfo GetControlPanelLatestRelease(bool canAccessAmazon, UserCredential userCredential, string applicationVersion, Guid sessionGuid)
        {
            var user = this.SignIn(userCredential);
            this.state.Record("GetControlPanelLatestRelease", new { SessionGuid = sessionGuid, Name = user?.Email, ApplicationVersion = applicationVersion });
            var file = this.Catalogue.ReleasesOf(ControlPanelProductCode).Where(r => CatalogueUser.MayHave(user, r)).SelectMany(r => r.Files).FirstOrDefault();
            var info = file == null ? new InstallerDownloadInfo { ClientId = user?.ClientId ?? 0 } : this.ToDownloadInfo(file, user);
            return new ControlPanelReleaseInfo { DownloadUrl = info.DownloadUrl, AuthenticationCookie = info.AuthenticationCookie, Sha1Hash = info.Sha1Hash, ClientId = info.ClientId };
        }

        /// <summary>
        /// The user's subscriptions that end between now - pastOffset and now + futureOffset.
        /// </summary>
        public SubscriptionRemainder[] GetSubscriptionRemaindersFromInstaller(UserCredential userCredential, TimeSpan pastOffset, TimeSpan futureOffset, Guid sessionGuid)
        {
            var user = this.SignInOrFault(userCredential);
            this.state.Record("GetSubscriptionRemaindersFromInstaller", new { SessionGuid = sessionGuid, Name = user?.Email });
            if (user == null)
            {
                return new SubscriptionRemainder[0];
            }

            DateTime now = DateTime.UtcNow;
            return (from license in user.Licenses
                    where license.SubscriptionExpires.HasValue && license.SubscriptionExpires >= now - pastOffset && license.SubscriptionExpires <= now + futureOffset
                    let name = this.Catalogue.FindProduct(license.ProductCode)?.Name ?? license.ProductCode
                    let verb = license.SubscriptionExpires < now ? "ended" : "ends"
                    select new SubscriptionRemainder
                    {
                        ExpirationDate = license.SubscriptionExpires.Value,
                        Text = string.Format("Your {0} subscription {1} on {2:yyyy-MM-dd}.", name, verb, license.SubscriptionExpires.Value)
                    }).ToArray();
        }

        /// <summary>
        /// Refuses a selection to install a product that the collection does not hold.
        /// </summary>
        public void VerifySelectedProductsAccess(int installerCollectionId, PairOfProductCodeWithClientCollectionProductSelectionType[] productSelections, Guid sessionGuid)
        {
            this.state.Record("VerifySelectedProductsAccess", new { SessionGuid = sessionGuid, CollectionId = installerCollectionId, Selections = productSelections.Select(p => new { p.ProductCode, Selection = p.ClientCollectionProductSelectionType.ToString() }) });
            var collection = this.Catalogue.Collections.FirstOrDefault(c => c.Id == installerCollectionId) ?? throw Fault("Unknown installer collection " + installerCollectionId);
            var foreign = productSelections.FirstOrDefault(p => p.ClientCollectionProductSelectionType == ClientCollectionProductSelectionType.Install
                && !collection.Products.Contains(p.ProductCode, StringComparer.OrdinalIgnoreCase));
            if (foreign != null)
            {
                throw Fault(foreign.ProductCode + " is not in the collection.");
            }
        }

        /// <summary>
        /// The licence server is not rebuilt: every request is recorded and refused.
        /// </summary>
        public void CreateLicenseFromInstaller(int productFileId, int clientId, FileType fileType, Configuration configuration, int installerCollectionId, Guid sessionGuid, LicenseType licenseType)
        {
            this.state.Record("CreateLicenseFromInstaller", new { SessionGuid = sessionGuid, ProductFileId = productFileId, ClientId = clientId, FileType = fileType.ToString(), Configuration = configuration.ToString(), CollectionId = installerCollectionId, LicenseType = licenseType.ToString() });
            throw Fault("No licence can be created.");
        }

        public int LogFileDownloadStartFromInstaller(int productFileId, int clientId, bool canAccessAmazon, Guid sessionGuid)
        {
            int downloadId = this.state.NextLogId();
            this.state.Record("LogFileDownloadStartFromInstaller", new { SessionGuid = sessionGuid, DownloadId = downloadId, ProductFileId = productFileId, ClientId = clientId, CanAccessAmazon = canAccessAmazon });
            return downloadId;
        }

        public void LogFileDownloadEndFromInstallerV2(int downloadId, int productFileId, int clientId, bool canAccessAmazon, Guid sessionGuid)
        {
            this.state.Record("LogFileDownloadEndFromInstallerV2", new { SessionGuid = sessionGuid, DownloadId = downloadId, ProductFileId = productFileId, ClientId = clientId, CanAccessAmazon = canAccessAmazon });
        }

        public int LogInstallationStart(UserCredential userCredential, int productFileId, int installerCollectionId, InstallationAction installationAction, InstallationConfigurationTypes installationConfigurationType, LicenseType licenseType, Guid sessionGuid)
        {
            int installationId = this.state.NextLogId();
            this.state.Record("LogInstallationStart", new { SessionGuid = sessionGuid, InstallationId = installationId, Name = userCredential?.Name, ProductFileId = productFileId, CollectionId = installerCollectionId, InstallationAction = installationAction.ToString(), InstallationConfigurationType = installationConfigurationType.ToString(), LicenseType = licenseType.ToString() });
            return installationId;
        }

        public void LogInstallationEnd(Guid sessionGuid, int installationId)
        {
            this.state.Record("LogInstallationEnd", new { SessionGuid = sessionGuid, InstallationId = installationId });
        }

        private static FaultException<string> Fault(string reason)
        {
            return new FaultException<string>(reason, reason);
        }

        private static UserRegistrationResult RegistrationResult(CatalogueUser user, string email)
        {
            if (user == null)
            {
                return new UserRegistrationResult { UserRegistrationStatus = UserRegistrationStatus.Failure, DisplayMessage = "A user with the e-mail " + email + " already exists." };
            }

            return new UserRegistrationResult { UserRegistrationStatus = UserRegistrationStatus.Success, DisplayMessage = string.Empty, User = new UserCredential { Name = user.Email, HashedKey = user.HashedKey } };
        }

        private CatalogueUser SignIn(UserCredential userCredential)
        {
            return userCredential == null ? null : this.state.SignIn(userCredential.Name, userCredential.Password, userCredential.HashedKey);
        }

        /// <summary>
        /// No credential means no user; a credential that does not sign in is refused.
        /// </summary>
        private CatalogueUser SignInOrFault(UserCredential userCredential)
        {
            if (userCredential == null || string.IsNullOrEmpty(userCredential.Name))
            {
                return null;
            }

            return this.SignIn(userCredential) ?? throw Fault("The credentials of " + userCredential.Name + " are wrong.");
        }

        private CatalogueUser FindPendingUser(string email)
        {
            var user = this.state.FindUser(email);
            if (user == null || user.Status != "Pending")
            {
                throw Fault("There is no pending account for " + email + ".");
            }

            return user;
        }

        private ProductVersionWithLicense ToProductVersion(CatalogueRelease release)
        {
            return new ProductVersionWithLicense
            {
                ProductCode = release.ProductCode,
                ProductId = this.Catalogue.FindProduct(release.ProductCode)?.ProductId ?? 0,
                ProductVerion = release.Version,
                LicenseType = (LicenseType)Enum.Parse(typeof(LicenseType), release.DownloadType, true),
                SubscriptionDate = release.ReleaseDate,
                InstallerInfos = release.Files.Select(f => new InstallerInfo { DownloadName = f.Name, FileSize = f.Size, ProductFileId = f.ProductFileId, ProductFileXMLConfiguration = f.UserData }).ToArray()
            };
        }

        private InstallerDownloadInfo ToDownloadInfo(CatalogueFile file, CatalogueUser user)
        {
            string ticket;
            string address = this.state.IssueDownloadAddress(file, out ticket);
            return new InstallerDownloadInfo
            {
                DownloadUrl = address,
                AuthenticationCookie = new Cookie("ticket", ticket, "/", this.state.BaseAddress.Host),
                Sha1Hash = file.Hash,
                ClientId = user?.ClientId ?? 0,
                ProductFileId = file.ProductFileId
            };
        }
    }
}
