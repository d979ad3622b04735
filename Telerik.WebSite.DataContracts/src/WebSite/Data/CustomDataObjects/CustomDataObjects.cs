namespace Telerik.WebSite.Data.CustomDataObjects {
    using System.Runtime.Serialization;
    
    
    /// <summary>
    /// One product of the user's selection and what the installer does with it.
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="PairOfProductCodeWithClientCollectionProductSelectionType", Namespace="http://schemas.datacontract.org/2004/07/Telerik.WebSite.Data.CustomDataObjects")]
    public partial class PairOfProductCodeWithClientCollectionProductSelectionType : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Telerik.WebSite.Data.ClientCollectionProductSelectionType ClientCollectionProductSelectionType { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ProductCode { get; set; }
    }
}
