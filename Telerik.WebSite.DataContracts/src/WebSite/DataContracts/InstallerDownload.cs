namespace Telerik.WebSite.DataContracts {
    using System.Runtime.Serialization;
    
    
    /// <summary>
    /// Account states of a client. Active and Not_Existing are the names the service wrapper
    /// sends; they are the same values as Activated and NotExisting.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ClientStatus", Namespace="http://schemas.datacontract.org/2004/07/Telerik.WebSite.DataContracts")]
    public enum ClientStatus : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Activated = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Deactivated = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Pending = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NotExisting = 3,
        
        Active = Activated,
        
        Not_Existing = NotExisting,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="UserRegistrationStatus", Namespace="http://schemas.datacontract.org/2004/07/Telerik.WebSite.DataContracts")]
    public enum UserRegistrationStatus : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Success = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Failure = 1,
    }
    
    /// <summary>
    /// The product configuration an installer release is asked for.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="Configuration", Namespace="http://schemas.datacontract.org/2004/07/Telerik.WebSite.DataContracts")]
    public enum Configuration : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Trial = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        WPF = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ASPNET = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        MVC = 3,
    }
    
    /// <summary>
    /// Where one installer file of a release is downloaded from (a legacy mirror), with the
    /// cookie the download sends and the SHA-1 of the file.
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="InstallerDownloadInfo", Namespace="http://schemas.datacontract.org/2004/07/Telerik.WebSite.DataContracts")]
    public partial class InstallerDownloadInfo : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Net.Cookie AuthenticationCookie { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int ClientId { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string DownloadUrl { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int ProductFileId { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Sha1Hash { get; set; }
    }
    
    /// <summary>
    /// Where the latest control panel installer is downloaded from.
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ControlPanelReleaseInfo", Namespace="http://schemas.datacontract.org/2004/07/Telerik.WebSite.DataContracts")]
    public partial class ControlPanelReleaseInfo : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Net.Cookie AuthenticationCookie { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int ClientId { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string DownloadUrl { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Sha1Hash { get; set; }
    }
}
