namespace Telerik.CommonInstaller.Application.DataModel.Fields
{
    using System.Linq;

    /// <summary>
    /// Provides methods to retrieve an input field
    /// </summary>
    /// <typeparam name="T">Input field type</typeparam>
    public class FieldRetriever<T> : IFieldRetriever<T> 
        where T : class, IField
    {
        /// <summary>
        /// Gets the specified field
        /// </summary>
        /// <param name="product">The product</param>
        /// <returns>The specified field or null</returns>
        public T GetFieldOrDefault(ProductVersion product)
        {
            // Install fields are searched before post-install fields, so when both lists hold a
            // field of type T, the install field wins. Only the first match in each list is
            // returned.
            var inputField = product.InstallFields.Where(f => f is T).FirstOrDefault();

            if (inputField != null)
            {
                return inputField as T;
            }

            // Reached only when no install field matches. This returns null when neither list
            // holds a T, because "as" yields null for a null input.
            inputField = product.PostInstallFields.Where(f => f is T).FirstOrDefault();

            return inputField as T;
        }
    }
}
