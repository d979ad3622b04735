/*
 * Holds one named group of products with versions, plus a free-form key/value info map and an
 * activation email template. Instances come only from the static factory, which sets every
 * property once.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Telerik.CommonInstaller.SystemWrappers.Registry.Interfaces;
using Telerik.CommonInstaller.DataModels;
using Telerik.CommonInstaller.Application.DataModel;
using Telerik.CommonInstaller.Application.DataModel.Features;
using Telerik.CommonInstaller.Application.Helpers;
using Telerik.CommonInstaller.DataModels.Detection;
using Telerik.CommonInstaller.DataModels.Interfaces;

namespace Telerik.CommonInstaller.Application.DataModel
{
    public class ProductCollection
    {
        /// <summary>
        /// Private so that Create is the only way to build an instance; all setters are private
        /// too.
        /// </summary>
        private ProductCollection()
        {
        }

        public string Title { get; private set; }

        public IDictionary<string, string> AdditionalInfo { get; private set; }

        public virtual IList<ProductWithVersions> Products { get; private set; }

        public string ActivationEmailTemplate { get; private set; }

        public static ProductCollection Create(string name, string activationEmailTemplate, IDictionary<string, string> additionalInfo, IList<ProductWithVersions> products)
        {
            // ReadOnlyCollection wraps the caller's list without copying it, so later changes to
            // that list still show through Products. A null list throws ArgumentNullException.
            return new ProductCollection
                {
                    Title = name,
                    ActivationEmailTemplate = activationEmailTemplate,
                    AdditionalInfo = additionalInfo,
                    Products = new ReadOnlyCollection<ProductWithVersions>(products)
                };
        }
    }
}
