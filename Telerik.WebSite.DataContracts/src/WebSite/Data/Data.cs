namespace Telerik.WebSite.Data {
    using System.Runtime.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="LicenseType", Namespace="http://schemas.datacontract.org/2004/07/Telerik.WebSite.Data")]
    public enum LicenseType : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Free = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Purchased = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Trial = 2,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="InstallerEndReasonType", Namespace="http://schemas.datacontract.org/2004/07/Telerik.WebSite.Data")]
    public enum InstallerEndReasonType : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Success = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Canceled = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Failed = 2,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ClientCollectionProductSelectionType", Namespace="http://schemas.datacontract.org/2004/07/Telerik.WebSite.Data")]
    public enum ClientCollectionProductSelectionType : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Install = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        AlreadyInstalled = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        UnableToInstall = 2,
    }
    
    /// <summary>
    /// The kind of installer file a licence is created for.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="FileType", Namespace="http://schemas.datacontract.org/2004/07/Telerik.WebSite.Data")]
    public enum FileType : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Msi = 0,
    }
    
    /// <summary>
    /// Whether a logged installation is a new install or a change of an installed product.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="InstallationAction", Namespace="http://schemas.datacontract.org/2004/07/Telerik.WebSite.Data")]
    public enum InstallationAction : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Install = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Modify = 1,
    }
    
    /// <summary>
    /// The installer build that opens a session; the app setting InstallationConfigurationType
    /// names one member.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="InstallationConfigurationTypes", Namespace="http://schemas.datacontract.org/2004/07/Telerik.WebSite.Data")]
    public enum InstallationConfigurationTypes : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        WebInstaller = 0,
    }
}
