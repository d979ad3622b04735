namespace Telerik.CommonInstaller.Application.DataModel.Fields
{
    /// <summary>
    /// Finds the first field of a type among a product version's fields.
    /// </summary>
    public interface IFieldRetriever<T>
        where T : class, IField
    {
        T GetFieldOrDefault(ProductVersion product);
    }
}
