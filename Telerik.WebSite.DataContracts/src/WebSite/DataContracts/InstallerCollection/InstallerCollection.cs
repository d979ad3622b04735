namespace Telerik.WebSite.DataContracts.InstallerCollection {
    using System.Runtime.Serialization;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="InstallerCollectionProxy", Namespace="http://schemas.datacontract.org/2004/07/Telerik.WebSite.DataContracts.InstallerCol" +
        "lection")]
    public partial class InstallerCollectionProxy : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private int CollectionIdField;
        
        private string CollectionPublicNameField;
        
        private InstallerProductProxy[] ProductsField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int CollectionId {
            get {
                return this.CollectionIdField;
            }
            set {
                this.CollectionIdField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string CollectionPublicName {
            get {
                return this.CollectionPublicNameField;
            }
            set {
                this.CollectionPublicNameField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public InstallerProductProxy[] Products {
            get {
                return this.ProductsField;
            }
            set {
                this.ProductsField = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="InstallerProductProxy", Namespace="http://schemas.datacontract.org/2004/07/Telerik.WebSite.DataContracts.InstallerCol" +
        "lection")]
    public partial class InstallerProductProxy : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private bool CheckedField;
        
        private string ProductCodeField;
        
        private string ProductDisplaynameField;
        
        private string ProductGroupField;
        
        private Telerik.WebSite.DataContracts.ProductVersionWithLicense ProductVersionWithLicenseField;

        private string[] SuggestedProductCodesField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool Checked {
            get {
                return this.CheckedField;
            }
            set {
                this.CheckedField = value;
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
        public string ProductDisplayname {
            get {
                return this.ProductDisplaynameField;
            }
            set {
                this.ProductDisplaynameField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ProductGroup {
            get {
                return this.ProductGroupField;
            }
            set {
                this.ProductGroupField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Telerik.WebSite.DataContracts.ProductVersionWithLicense ProductVersionWithLicense {
            get {
                return this.ProductVersionWithLicenseField;
            }
            set {
                this.ProductVersionWithLicenseField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string[] SuggestedProductCodes {
            get {
                return this.SuggestedProductCodesField;
            }
            set {
                this.SuggestedProductCodesField = value;
            }
        }
    }
}
