namespace Telerik.CommonInstaller.Application.DataModel
{
    using System.Collections.Generic;
    using System.Linq;
    
    /// <summary>
    /// Model for Product with the installer versions it consists of
    /// </summary>
    public class ProductWithVersions
    {
        /// <summary>
        /// Initiates a new instance of ProductWithVersion class
        /// </summary>
        /// <param name="code">Product code</param>
        /// <param name="name">The product name</param>
        /// <param name="details">Product meta info</param>
        /// <param name="versions">All installer versions for the product</param>
        public ProductWithVersions(string code, string name, ProductDetails details, IEnumerable<ProductVersion> versions)
        {
            this.Code = code;
            this.Name = name;
            this.Details = details;
            // The versions sequence is kept as it was passed in and is enumerated several times,
            // so a lazy sequence will be re-evaluated each time.
            this.Versions = versions;

            // This runs in the constructor, so a product can never exist without at least one
            // version.
            this.LatestVersion = this.GetLatestVersion();
        }

        /// <summary>
        /// Gets the product code
        /// </summary>
        public string Code { get; private set; }

        /// <summary>
        /// Gets the UI product name
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Gets details object with UI info about the product
        /// </summary>
        public virtual ProductDetails Details { get; private set; }

        /// <summary>
        /// Get the product version with most recent ReleaseDate
        /// </summary>
        public virtual ProductVersion LatestVersion { get; private set; }

        /// <summary>
        /// Gets all the versions of the product
        /// </summary>
        public virtual IEnumerable<ProductVersion> Versions { get; private set; }

        private ProductVersion GetLatestVersion()
        {
            // Count() walks the whole sequence. A null or empty sequence throws with the product
            // name included.
            if (this.Versions == null || this.Versions.Count() == 0)
            {
                throw new System.ArgumentException(string.Format("Versions argument is null or empty. Can't create Product ({0}) without versions.", this.Name));
            }

            // The latest version is chosen by LaunchDate, despite the property's name. Versions
            // that share the same date keep their input order, so the first of them wins.
            var versionWithMaxReleaseDate = this.Versions.OrderByDescending(v => v.LaunchDate).First();
            return versionWithMaxReleaseDate;
        }
    }
}
