namespace Telerik.WebSite.DataContracts.Subscription {
    using System.Runtime.Serialization;
    
    
    /// <summary>
    /// A reminder of one of the user's subscriptions that ends soon or ended lately.
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="SubscriptionRemainder", Namespace="http://schemas.datacontract.org/2004/07/Telerik.WebSite.DataContracts.Subscription")]
    public partial class SubscriptionRemainder : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime ExpirationDate { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Text { get; set; }
    }
}
