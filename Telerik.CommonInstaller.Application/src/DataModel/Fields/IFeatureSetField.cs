namespace Telerik.CommonInstaller.Application.DataModel.Fields
{
    /// <summary>
    /// The field that selects the features of an MSI package.
    /// </summary>
    public interface IFeatureSetField : IField
    {
    }
}
