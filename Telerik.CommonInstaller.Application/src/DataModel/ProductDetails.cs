namespace Telerik.CommonInstaller.Application.DataModel
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Holds all the product meta data
    /// </summary>
    public class ProductDetails
    {
        /// <summary>
        /// When DisplayOrder is missing or invalid, the product gets int.MaxValue and sorts after
        /// every product that has an explicit order.
        /// </summary>
        private const int DefaultDisplayOrderValue = int.MaxValue;

        /// <summary>
        /// Initializes a new new instance of ProductDetails class
        /// </summary>
        /// <param name="productCode">The product code</param>
        /// <param name="productName">The product name</param>
        /// <param name="productDetails">Source object with key - value collection</param>
        public ProductDetails(string productCode, string productName, Dictionary<string, string> productDetails)
        {
            this.ProductCode = productCode;
            this.Name = productName;

            this.Description = GetProductDetailsValue(productDetails, "Description");
            this.ShortDescription = GetProductDetailsValue(productDetails, "ShortDescription");
            this.HomePageLink = GetProductDetailsValue(productDetails, "HomePageLink");
            this.ProductGroup = GetProductDetailsValue(productDetails, "ProductGroup");
            this.ImageFileName = GetProductDetailsValue(productDetails, "ImageFileName");
            this.BannerFileNames = GetProductDetailsValue(productDetails, "BannerFileNames");
            this.Color = GetProductDetailsValue(productDetails, "Color");
            this.Note = GetProductDetailsValue(productDetails, "Note");
            // NoteLink is always created, even when the URL is empty, so callers should check Url
            // rather than checking for null.
            this.NoteLink = CreateLink(productDetails, "NoteLink", "Learn more");
            this.ProductFamily = GetProductDetailsValue(productDetails, "ProductFamily");
            this.ExternalReferences = GetExternalReferences(productDetails);
            this.CrossPromotionalDescription = CreateCrossPromotion(productDetails);
            this.DisplayOrder = GetProductDisplayOrderValue(productDetails);
        }

        /// <summary>
        /// Gets the product code
        /// </summary>
        public virtual string ProductCode { get; private set; }

        /// <summary>
        /// Gets the name
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Gets the description
        /// </summary>
        public string Description { get; private set; }

        /// <summary>
        /// Gets the short description
        /// </summary>
        public string ShortDescription { get; private set; }

        /// <summary>
        /// Gets a link to the product home page
        /// </summary>
        public string HomePageLink { get; private set; }

        /// <summary>
        /// Gets the product group
        /// </summary>
        public string ProductGroup { get; private set; }

        /// <summary>
        /// Gets the display order.
        /// </summary>
        public virtual int DisplayOrder { get; private set; }

        /// <summary>
        /// Gets the image file name
        /// </summary>
        public string ImageFileName { get; private set; }

        /// <summary>
        /// Gets the banner file names
        /// </summary>
        public string BannerFileNames { get; private set; }

        /// <summary>
        /// Gets the color
        /// </summary>
        public string Color { get; private set; }

        /// <summary>
        /// Gets the not informative note
        /// </summary>
        public string Note { get; private set; }

        /// <summary>
        /// Gets a link to learn more about the note
        /// </summary>
        public Link NoteLink { get; private set; }

        /// <summary>
        /// Gets the name of the family to which the current product belongs.
        /// Family products share common core. The most useful information is that Q1 2013 products could not share code with such products.
        /// E.g. NewProduct 2.0 (Q1 2013) needs binaries from Silverlight 2013.3.1211
        /// </summary>
        public virtual string ProductFamily { get; private set; }

        /// <summary>
        /// Gets the external references
        /// </summary>
        public Link[] ExternalReferences { get; private set; }

        /// <summary>
        /// Gets the cross promotional description.
        /// </summary>
        public CrossPromotionalDescription CrossPromotionalDescription { get; private set; }

        private static string GetProductDetailsValue(Dictionary<string, string> productDetails, string key)
        {
            string value;
            // A key that is present with a null value returns null. Only a missing key becomes an
            // empty string.
            if (!productDetails.TryGetValue(key, out value))
            {
                value = string.Empty;
            }

            return value;
        }

        private static Link CreateLink(Dictionary<string, string> productDetails, string key, string title)
        {
            string url = GetProductDetailsValue(productDetails, key);
            var link = new Link { Title = title, Url = url };

            return link;
        }

        private static Link[] GetExternalReferences(Dictionary<string, string> productDetails)
        {
            var links = new List<Link>
                {
                    CreateLink(productDetails, "DocumentationLink", "Documentation"),
                    CreateLink(productDetails, "BlogsLink", "Blogs"),
                    CreateLink(productDetails, "ForumsLink", "Forums"),
                    CreateLink(productDetails, "VideosLink", "Videos"),
                    CreateLink(productDetails, "SupportLink", "Support"),
                    CreateLink(productDetails, "DemosLink", "Demos"),
                    CreateLink(productDetails, "ReleaseHistoryLink", "Release History"),
                    CreateLink(productDetails, "FeaturesLink", "Features")
                };

            // Links with an empty URL are dropped. The rest keep the fixed order above, so the
            // array holds between 0 and 8 entries.
            var externalReferences = links.Where(l => !string.IsNullOrEmpty(l.Url)).ToArray();

            return externalReferences;
        }

        private static CrossPromotionalDescription CreateCrossPromotion(Dictionary<string, string> productDetails)
        {
            var promotionTitle = GetProductDetailsValue(productDetails, "PromotionTitle");

            // The promotion title alone decides whether a cross promotion exists. The text and
            // link may be empty.
            if (string.IsNullOrEmpty(promotionTitle))
            {
                // not cross promotional
                return null;
            }

            var promotionLink = CreateLink(productDetails, "PromotionLink", "Learn more");
            var promotionText = GetProductDetailsValue(productDetails, "PromotionText");
            var crossPromotion = new CrossPromotionalDescription(promotionTitle, promotionText, promotionLink);

            return crossPromotion;
        }

        private static int GetProductDisplayOrderValue(Dictionary<string, string> productDetails)
        {
            int parsedDisplayOrder = DefaultDisplayOrderValue;

            try
            {
                string readDisplayOrder = GetProductDetailsValue(productDetails, "DisplayOrder");
                // Convert.ToInt32 returns 0 for a null string but throws for an empty one. A
                // missing key therefore falls back to int.MaxValue, and the same happens for text
                // like "abc" or a number outside the int range.
                parsedDisplayOrder = Convert.ToInt32(readDisplayOrder);
            }
            catch
            {
                // no error logging or showing, default value already set
            }

            return parsedDisplayOrder;
        }
    }
}
