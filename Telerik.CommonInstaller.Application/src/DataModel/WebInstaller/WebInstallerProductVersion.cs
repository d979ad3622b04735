/*
 * Extends the base product version with web installer display data: whether the product starts
 * checked, whether it is suggested, which other product codes it suggests, and a home page link.
 * All of these are fixed at construction through private setters, and the rest goes to the base
 * class.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Telerik.CommonInstaller.DataModels.Interfaces;

namespace Telerik.CommonInstaller.Application.DataModel.WebInstaller
{
    public class WebInstallerProductVersion : ProductVersionBase
    {
        /// <summary>
        /// The base constructor takes these arguments in a different order, with productCode before
        /// productGroup and the image file name after them. Check the order when adding parameters.
        /// </summary>
        public WebInstallerProductVersion(
            string name,
            string description,
            string homePageLink,
            string productCode,
            string productImageFileName,
            bool checkedByDefault,
            bool isProductSuggested,
            IList<string> suggestedProducts,
            string productGroup,
            string productVersion,
            DateTime launchDate,
            LicenseType licenseType,
            IInstallInfo product,
            IInstallStrategy installStrategy)
            : base(name, description, productCode, productGroup, productImageFileName, productVersion, launchDate, licenseType, product, installStrategy)
        {
            this.IsCheckedByDefault = checkedByDefault;
            this.IsProductSuggested = isProductSuggested;
            // The passed list is wrapped, not copied, so callers cannot change the codes through
            // this property. A null list makes this line throw ArgumentNullException.
            this.SuggestedProductCodes = new ReadOnlyCollection<string>(suggestedProducts);
            this.HomePageLink = homePageLink;
        }

        public virtual bool IsCheckedByDefault
        {
            get;
            private set;
        }

        public virtual bool IsProductSuggested
        {
            get;
            private set;
        }

        public IList<string> SuggestedProductCodes
        {
            get;
            private set;
        }

        public bool Mandatory
        {
            get;
            private set;
        }

        public string HomePageLink
        {
            get;
            private set;
        }
    }
}
