using System.Collections.Generic;
using System.Linq;
using Telerik.CommonInstaller.Application.Actions;
using Telerik.CommonInstaller.Application.DataModel.Fields;

namespace Telerik.CommonInstaller.Application.Helpers
{
    /// <summary>
    /// Reads the fields of the products that a set of actions installs.
    /// </summary>
    public static class ProductActionsHelper
    {
        /// <summary>
        /// The install folder fields of the actions' products, in the order of the actions.
        /// </summary>
        public static IEnumerable<InstallLocationField> GetInstallLocationFields(IList<InstallActionBase> productActions)
        {
            return productActions.SelectMany(a => a.Product.InstallFields).OfType<InstallLocationField>().ToList();
        }
    }
}
