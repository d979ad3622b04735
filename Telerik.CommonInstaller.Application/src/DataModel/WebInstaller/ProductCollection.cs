/*
 * An immutable, titled group of web installer product versions, with one product code marked as
 * selected and an internal numeric id.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Telerik.CommonInstaller.Application.DataModel.WebInstaller
{
    public class ProductCollection
    {
        /// <summary>
        /// The private constructor leaves Create as the only way to build one, and every setter is
        /// private.
        /// </summary>
        private ProductCollection()
        {
        }

        public string Title
        {
            get;
            private set;
        }

        public virtual IList<WebInstallerProductVersion> Products
        {
            get;
            private set;
        }

        public string SelectedProductCode
        {
            get;
            private set;
        }
        
        internal int ID
        {
            get; 
            private set;
        }

        public static ProductCollection Create(int id, string name, string selectedProductCode, IList<WebInstallerProductVersion> products)
        {
            // The list is wrapped in a read-only view, not copied: callers cannot add or remove
            // items through Products, but later changes to the passed list still show through.
            return new ProductCollection { ID = id, Title = name, SelectedProductCode = selectedProductCode, Products = new ReadOnlyCollection<WebInstallerProductVersion>(products) };
        }
    }
}
