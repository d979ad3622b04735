namespace Telerik.CommonInstaller.DataAccess {
    
    
    /// <summary>
    /// The SOAP contract of the product version web service, as the service wrapper calls it.
    /// Faults carry their reason as a string detail.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="IProductVersionService")]
    public interface IProductVersionService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IProductVersionService/LogSessionStart", ReplyAction="http://tempuri.org/IProductVersionService/LogSessionStartResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(string), Action="http://tempuri.org/IProductVersionService/LogSessionStartStringFault", Name="string", Namespace="http://schemas.microsoft.com/2003/10/Serialization/")]
        int LogSessionStart(System.Guid machineGuid, System.Guid sessionGuid, Telerik.WebSite.Data.InstallationConfigurationTypes installationConfigurationType, string collectionCode);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IProductVersionService/LogSessionEnd", ReplyAction="http://tempuri.org/IProductVersionService/LogSessionEndResponse")]
        void LogSessionEnd(System.Guid sessionGuid, Telerik.WebSite.Data.InstallerEndReasonType endReason);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IProductVersionService/Authenticate", ReplyAction="http://tempuri.org/IProductVersionService/AuthenticateResponse")]
        Telerik.WebSite.DataContracts.UserCredential Authenticate(Telerik.WebSite.DataContracts.UserCredential userCredential, System.Guid sessionGuid);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IProductVersionService/AuthenticatePendingUser", ReplyAction="http://tempuri.org/IProductVersionService/AuthenticatePendingUserResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(string), Action="http://tempuri.org/IProductVersionService/AuthenticatePendingUserStringFault", Name="string", Namespace="http://schemas.microsoft.com/2003/10/Serialization/")]
        void AuthenticatePendingUser(Telerik.WebSite.DataContracts.UserCredential userCredential, System.Guid sessionGuid);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IProductVersionService/RegisterNewUser", ReplyAction="http://tempuri.org/IProductVersionService/RegisterNewUserResponse")]
        Telerik.WebSite.DataContracts.UserRegistrationResult RegisterNewUser(string firstName, string lastName, string email, string country, string company, System.Guid sessionGuid);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IProductVersionService/RegisterNewUserWithPhone", ReplyAction="http://tempuri.org/IProductVersionService/RegisterNewUserWithPhoneResponse")]
        Telerik.WebSite.DataContracts.UserRegistrationResult RegisterNewUserWithPhone(string firstName, string lastName, string email, string country, string company, string phone, System.Guid sessionGuid);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IProductVersionService/RegisterNewUserWithPhoneAndState", ReplyAction="http://tempuri.org/IProductVersionService/RegisterNewUserWithPhoneAndStateResponse")]
        Telerik.WebSite.DataContracts.UserRegistrationResult RegisterNewUserWithPhoneAndState(string firstName, string lastName, string email, string country, string state, string company, string phone, System.Guid sessionGuid);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IProductVersionService/IsClientPending", ReplyAction="http://tempuri.org/IProductVersionService/IsClientPendingResponse")]
        bool IsClientPending(string email, System.Guid sessionGuid);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IProductVersionService/GetClientStatus", ReplyAction="http://tempuri.org/IProductVersionService/GetClientStatusResponse")]
        Telerik.WebSite.DataContracts.ClientStatus GetClientStatus(string pendingEmail, string newEmail, System.Guid sessionGuid);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IProductVersionService/ResendRegistrationEmail", ReplyAction="http://tempuri.org/IProductVersionService/ResendRegistrationEmailResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(string), Action="http://tempuri.org/IProductVersionService/ResendRegistrationEmailStringFault", Name="string", Namespace="http://schemas.microsoft.com/2003/10/Serialization/")]
        void ResendRegistrationEmail(string email, System.Guid sessionGuid);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IProductVersionService/LinkClientWithNonExistingClient", ReplyAction="http://tempuri.org/IProductVersionService/LinkClientWithNonExistingClientResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(string), Action="http://tempuri.org/IProductVersionService/LinkClientWithNonExistingClientStringFault", Name="string", Namespace="http://schemas.microsoft.com/2003/10/Serialization/")]
        Telerik.WebSite.DataContracts.UserRegistrationResult LinkClientWithNonExistingClient(string pendingEmail, string firstName, string lastName, string newEmail, string country, string company, Telerik.WebSite.DataContracts.ClientStatus newClientStatus, System.Guid sessionGuid);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IProductVersionService/LinkClientWithExistingClient", ReplyAction="http://tempuri.org/IProductVersionService/LinkClientWithExistingClientResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(string), Action="http://tempuri.org/IProductVersionService/LinkClientWithExistingClientStringFault", Name="string", Namespace="http://schemas.microsoft.com/2003/10/Serialization/")]
        void LinkClientWithExistingClient(string pendingEmail, string existingEmail, string existingPassword, Telerik.WebSite.DataContracts.ClientStatus existingClientStatus, System.Guid sessionGuid);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IProductVersionService/GetProductsByInstallerCollection", ReplyAction="http://tempuri.org/IProductVersionService/GetProductsByInstallerCollectionResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(string), Action="http://tempuri.org/IProductVersionService/GetProductsByInstallerCollectionStringFault", Name="string", Namespace="http://schemas.microsoft.com/2003/10/Serialization/")]
        Telerik.WebSite.DataContracts.InstallerCollection.InstallerCollectionProxy GetProductsByInstallerCollection(string installerCollectionCode, System.Guid sessionGuid, string applicationVersion);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IProductVersionService/GetVersions", ReplyAction="http://tempuri.org/IProductVersionService/GetVersionsResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(string), Action="http://tempuri.org/IProductVersionService/GetVersionsStringFault", Name="string", Namespace="http://schemas.microsoft.com/2003/10/Serialization/")]
        Telerik.WebSite.DataContracts.ProductVersionWithLicense[] GetVersions(Telerik.WebSite.DataContracts.UserCredential userCredential, System.Guid sessionGuid);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IProductVersionService/GetInstallerReleasesByProductVersion", ReplyAction="http://tempuri.org/IProductVersionService/GetInstallerReleasesByProductVersionResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(string), Action="http://tempuri.org/IProductVersionService/GetInstallerReleasesByProductVersionStringFault", Name="string", Namespace="http://schemas.microsoft.com/2003/10/Serialization/")]
        Telerik.WebSite.DataContracts.InstallerDownloadInfo[] GetInstallerReleasesByProductVersion(string productCode, bool canAccessAmazon, Telerik.WebSite.DataContracts.UserCredential userCredential, string applicationVersion, Telerik.WebSite.DataContracts.Configuration configuration, string version, System.Guid sessionGuid);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IProductVersionService/GetControlPanelLatestRelease", ReplyAction="http://tempuri.org/IProductVersionService/GetControlPanelLatestReleaseResponse")]
        Telerik.WebSite.DataContracts.ControlPanelReleaseInfo GetControlPanelLatestRelease(bool canAccessAmazon, Telerik.WebSite.DataContracts.UserCredential userCredential, string applicationVersion, System.Guid sessionGuid);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IProductVersionService/GetSubscriptionRemaindersFromInstaller", ReplyAction="http://tempuri.org/IProductVersionService/GetSubscriptionRemaindersFromInstallerResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(string), Action="http://tempuri.org/IProductVersionService/GetSubscriptionRemaindersFromInstallerStringFault", Name="string", Namespace="http://schemas.microsoft.com/2003/10/Serialization/")]
        Telerik.WebSite.DataContracts.Subscription.SubscriptionRemainder[] GetSubscriptionRemaindersFromInstaller(Telerik.WebSite.DataContracts.UserCredential userCredential, System.TimeSpan pastOffset, System.TimeSpan futureOffset, System.Guid sessionGuid);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IProductVersionService/VerifySelectedProductsAccess", ReplyAction="http://tempuri.org/IProductVersionService/VerifySelectedProductsAccessResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(string), Action="http://tempuri.org/IProductVersionService/VerifySelectedProductsAccessStringFault", Name="string", Namespace="http://schemas.microsoft.com/2003/10/Serialization/")]
        void VerifySelectedProductsAccess(int installerCollectionId, Telerik.WebSite.Data.CustomDataObjects.PairOfProductCodeWithClientCollectionProductSelectionType[] productSelections, System.Guid sessionGuid);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IProductVersionService/CreateLicenseFromInstaller", ReplyAction="http://tempuri.org/IProductVersionService/CreateLicenseFromInstallerResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(string), Action="http://tempuri.org/IProductVersionService/CreateLicenseFromInstallerStringFault", Name="string", Namespace="http://schemas.microsoft.com/2003/10/Serialization/")]
        void CreateLicenseFromInstaller(int productFileId, int clientId, Telerik.WebSite.Data.FileType fileType, Telerik.WebSite.DataContracts.Configuration configuration, int installerCollectionId, System.Guid sessionGuid, Telerik.WebSite.Data.LicenseType licenseType);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IProductVersionService/LogFileDownloadStartFromInstaller", ReplyAction="http://tempuri.org/IProductVersionService/LogFileDownloadStartFromInstallerResponse")]
        int LogFileDownloadStartFromInstaller(int productFileId, int clientId, bool canAccessAmazon, System.Guid sessionGuid);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IProductVersionService/LogFileDownloadEndFromInstallerV2", ReplyAction="http://tempuri.org/IProductVersionService/LogFileDownloadEndFromInstallerV2Response")]
        void LogFileDownloadEndFromInstallerV2(int downloadId, int productFileId, int clientId, bool canAccessAmazon, System.Guid sessionGuid);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IProductVersionService/LogInstallationStart", ReplyAction="http://tempuri.org/IProductVersionService/LogInstallationStartResponse")]
        int LogInstallationStart(Telerik.WebSite.DataContracts.UserCredential userCredential, int productFileId, int installerCollectionId, Telerik.WebSite.Data.InstallationAction installationAction, Telerik.WebSite.Data.InstallationConfigurationTypes installationConfigurationType, Telerik.WebSite.Data.LicenseType licenseType, System.Guid sessionGuid);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IProductVersionService/LogInstallationEnd", ReplyAction="http://tempuri.org/IProductVersionService/LogInstallationEndResponse")]
        void LogInstallationEnd(System.Guid sessionGuid, int installationId);
    }
    
    /// <summary>
    /// Client of the product version web service; ProductVersionServiceBuilder creates it from the
    /// embedded configuration.
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class ProductVersionServiceClient : System.ServiceModel.ClientBase<IProductVersionService>, IProductVersionService {
        
        public ProductVersionServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public int LogSessionStart(System.Guid machineGuid, System.Guid sessionGuid, Telerik.WebSite.Data.InstallationConfigurationTypes installationConfigurationType, string collectionCode) {
            return base.Channel.LogSessionStart(machineGuid, sessionGuid, installationConfigurationType, collectionCode);
        }
        
        public void LogSessionEnd(System.Guid sessionGuid, Telerik.WebSite.Data.InstallerEndReasonType endReason) {
            base.Channel.LogSessionEnd(sessionGuid, endReason);
        }
        
        public Telerik.WebSite.DataContracts.UserCredential Authenticate(Telerik.WebSite.DataContracts.UserCredential userCredential, System.Guid sessionGuid) {
            return base.Channel.Authenticate(userCredential, sessionGuid);
        }
        
        public void AuthenticatePendingUser(Telerik.WebSite.DataContracts.UserCredential userCredential, System.Guid sessionGuid) {
            base.Channel.AuthenticatePendingUser(userCredential, sessionGuid);
        }
        
        public Telerik.WebSite.DataContracts.UserRegistrationResult RegisterNewUser(string firstName, string lastName, string email, string country, string company, System.Guid sessionGuid) {
            return base.Channel.RegisterNewUser(firstName, lastName, email, country, company, sessionGuid);
        }
        
        public Telerik.WebSite.DataContracts.UserRegistrationResult RegisterNewUserWithPhone(string firstName, string lastName, string email, string country, string company, string phone, System.Guid sessionGuid) {
            return base.Channel.RegisterNewUserWithPhone(firstName, lastName, email, country, company, phone, sessionGuid);
        }
        
        public Telerik.WebSite.DataContracts.UserRegistrationResult RegisterNewUserWithPhoneAndState(string firstName, string lastName, string email, string country, string state, string company, string phone, System.Guid sessionGuid) {
            return base.Channel.RegisterNewUserWithPhoneAndState(firstName, lastName, email, country, state, company, phone, sessionGuid);
        }
        
        public bool IsClientPending(string email, System.Guid sessionGuid) {
            return base.Channel.IsClientPending(email, sessionGuid);
        }
        
        public Telerik.WebSite.DataContracts.ClientStatus GetClientStatus(string pendingEmail, string newEmail, System.Guid sessionGuid) {
            return base.Channel.GetClientStatus(pendingEmail, newEmail, sessionGuid);
        }
        
        public void ResendRegistrationEmail(string email, System.Guid sessionGuid) {
            base.Channel.ResendRegistrationEmail(email, sessionGuid);
        }
        
        public Telerik.WebSite.DataContracts.UserRegistrationResult LinkClientWithNonExistingClient(string pendingEmail, string firstName, string lastName, string newEmail, string country, string company, Telerik.WebSite.DataContracts.ClientStatus newClientStatus, System.Guid sessionGuid) {
            return base.Channel.LinkClientWithNonExistingClient(pendingEmail, firstName, lastName, newEmail, country, company, newClientStatus, sessionGuid);
        }
        
        public void LinkClientWithExistingClient(string pendingEmail, string existingEmail, string existingPassword, Telerik.WebSite.DataContracts.ClientStatus existingClientStatus, System.Guid sessionGuid) {
            base.Channel.LinkClientWithExistingClient(pendingEmail, existingEmail, existingPassword, existingClientStatus, sessionGuid);
        }
        
        public Telerik.WebSite.DataContracts.InstallerCollection.InstallerCollectionProxy GetProductsByInstallerCollection(string installerCollectionCode, System.Guid sessionGuid, string applicationVersion) {
            return base.Channel.GetProductsByInstallerCollection(installerCollectionCode, sessionGuid, applicationVersion);
        }
        
        public Telerik.WebSite.DataContracts.ProductVersionWithLicense[] GetVersions(Telerik.WebSite.DataContracts.UserCredential userCredential, System.Guid sessionGuid) {
            return base.Channel.GetVersions(userCredential, sessionGuid);
        }
        
        public Telerik.WebSite.DataContracts.InstallerDownloadInfo[] GetInstallerReleasesByProductVersion(string productCode, bool canAccessAmazon, Telerik.WebSite.DataContracts.UserCredential userCredential, string applicationVersion, Telerik.WebSite.DataContracts.Configuration configuration, string version, System.Guid sessionGuid) {
            return base.Channel.GetInstallerReleasesByProductVersion(productCode, canAccessAmazon, userCredential, applicationVersion, configuration, version, sessionGuid);
        }
        
        public Telerik.WebSite.DataContracts.ControlPanelReleaseInfo GetControlPanelLatestRelease(bool canAccessAmazon, Telerik.WebSite.DataContracts.UserCredential userCredential, string applicationVersion, System.Guid sessionGuid) {
            return base.Channel.GetControlPanelLatestRelease(canAccessAmazon, userCredential, applicationVersion, sessionGuid);
        }
        
        public Telerik.WebSite.DataContracts.Subscription.SubscriptionRemainder[] GetSubscriptionRemaindersFromInstaller(Telerik.WebSite.DataContracts.UserCredential userCredential, System.TimeSpan pastOffset, System.TimeSpan futureOffset, System.Guid sessionGuid) {
            return base.Channel.GetSubscriptionRemaindersFromInstaller(userCredential, pastOffset, futureOffset, sessionGuid);
        }
        
        public void VerifySelectedProductsAccess(int installerCollectionId, Telerik.WebSite.Data.CustomDataObjects.PairOfProductCodeWithClientCollectionProductSelectionType[] productSelections, System.Guid sessionGuid) {
            base.Channel.VerifySelectedProductsAccess(installerCollectionId, productSelections, sessionGuid);
        }
        
        public void CreateLicenseFromInstaller(int productFileId, int clientId, Telerik.WebSite.Data.FileType fileType, Telerik.WebSite.DataContracts.Configuration configuration, int installerCollectionId, System.Guid sessionGuid, Telerik.WebSite.Data.LicenseType licenseType) {
            base.Channel.CreateLicenseFromInstaller(productFileId, clientId, fileType, configuration, installerCollectionId, sessionGuid, licenseType);
        }
        
        public int LogFileDownloadStartFromInstaller(int productFileId, int clientId, bool canAccessAmazon, System.Guid sessionGuid) {
            return base.Channel.LogFileDownloadStartFromInstaller(productFileId, clientId, canAccessAmazon, sessionGuid);
        }
        
        public void LogFileDownloadEndFromInstallerV2(int downloadId, int productFileId, int clientId, bool canAccessAmazon, System.Guid sessionGuid) {
            base.Channel.LogFileDownloadEndFromInstallerV2(downloadId, productFileId, clientId, canAccessAmazon, sessionGuid);
        }
        
        public int LogInstallationStart(Telerik.WebSite.DataContracts.UserCredential userCredential, int productFileId, int installerCollectionId, Telerik.WebSite.Data.InstallationAction installationAction, Telerik.WebSite.Data.InstallationConfigurationTypes installationConfigurationType, Telerik.WebSite.Data.LicenseType licenseType, System.Guid sessionGuid) {
            return base.Channel.LogInstallationStart(userCredential, productFileId, installerCollectionId, installationAction, installationConfigurationType, licenseType, sessionGuid);
        }
        
        public void LogInstallationEnd(System.Guid sessionGuid, int installationId) {
            base.Channel.LogInstallationEnd(sessionGuid, installationId);
        }
    }
}
