namespace Telerik.WebSite.DataContracts {
    using System.Runtime.Serialization;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ProductVersionWithLicense", Namespace="http://schemas.datacontract.org/2004/07/Telerik.WebSite.DataContracts")]
    public partial class ProductVersionWithLicense : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private Telerik.WebSite.DataContracts.InstallerInfo[] InstallerInfosField;
        
        private Telerik.WebSite.Data.LicenseType LicenseTypeField;
        
        private string ProductCodeField;
        
        private int ProductIdField;
        
        private string ProductVerionField;
        
        private System.DateTime SubscriptionDateField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Telerik.WebSite.DataContracts.InstallerInfo[] InstallerInfos {
            get {
                return this.InstallerInfosField;
            }
            set {
                this.InstallerInfosField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Telerik.WebSite.Data.LicenseType LicenseType {
            get {
                return this.LicenseTypeField;
            }
            set {
                this.LicenseTypeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ProductCode {
            get {
                return this.ProductCodeField;
            }
            set {
                this.ProductCodeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int ProductId {
            get {
                return this.ProductIdField;
            }
            set {
                this.ProductIdField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ProductVerion {
            get {
                return this.ProductVerionField;
            }
            set {
                this.ProductVerionField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime SubscriptionDate {
            get {
                return this.SubscriptionDateField;
            }
            set {
                this.SubscriptionDateField = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="InstallerInfo", Namespace="http://schemas.datacontract.org/2004/07/Telerik.WebSite.DataContracts")]
    public partial class InstallerInfo : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private string DownloadNameField;
        
        private long FileSizeField;
        
        private int ProductFileIdField;
        
        private string ProductFileXMLConfigurationField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string DownloadName {
            get {
                return this.DownloadNameField;
            }
            set {
                this.DownloadNameField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public long FileSize {
            get {
                return this.FileSizeField;
            }
            set {
                this.FileSizeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int ProductFileId {
            get {
                return this.ProductFileIdField;
            }
            set {
                this.ProductFileIdField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ProductFileXMLConfiguration {
            get {
                return this.ProductFileXMLConfigurationField;
            }
            set {
                this.ProductFileXMLConfigurationField = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="UserCredential", Namespace="http://schemas.datacontract.org/2004/07/Telerik.WebSite.DataContracts")]
    public partial class UserCredential : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private string HashedKeyField;
        
        private bool IsRememberedField;
        
        private string NameField;
        
        private string PasswordField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string HashedKey {
            get {
                return this.HashedKeyField;
            }
            set {
                this.HashedKeyField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsRemembered {
            get {
                return this.IsRememberedField;
            }
            set {
                this.IsRememberedField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Name {
            get {
                return this.NameField;
            }
            set {
                this.NameField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Password {
            get {
                return this.PasswordField;
            }
            set {
                this.PasswordField = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="UserRegistrationResult", Namespace="http://schemas.datacontract.org/2004/07/Telerik.WebSite.DataContracts")]
    public partial class UserRegistrationResult : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private string DisplayMessageField;
        
        private Telerik.WebSite.DataContracts.UserCredential UserField;
        
        private Telerik.WebSite.DataContracts.UserRegistrationStatus UserRegistrationStatusField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string DisplayMessage {
            get {
                return this.DisplayMessageField;
            }
            set {
                this.DisplayMessageField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Telerik.WebSite.DataContracts.UserCredential User {
            get {
                return this.UserField;
            }
            set {
                this.UserField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Telerik.WebSite.DataContracts.UserRegistrationStatus UserRegistrationStatus {
            get {
                return this.UserRegistrationStatusField;
            }
            set {
                this.UserRegistrationStatusField = value;
            }
        }
    }
}
