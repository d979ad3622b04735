namespace Telerik.CommonInstaller.DataModels
{
    /// <summary>
    /// How a product is offered in a collection; the website sends the member name as the
    /// product's Type.
    /// </summary>
    public enum ProductType
    {
        Other,
        Product,
        New,
        Highlighted,
        Preselect,
        Suggestion,
        Component,
        Control
    }

    /// <summary>
    /// A release's development stage; the website sends the member name.
    /// </summary>
    public enum DevelopmentStage
    {
        Stable,
        Beta
    }
}
