/*
 * Describes one product from the products XML. Most members map to child elements of the same
 * name, while the semicolon-separated ProductFamilies element is kept as raw text and also split
 * into an array.
 */
using System.Xml.Serialization;

namespace Telerik.CommonInstaller.ProductInfoService
{
  public class ProductDetails
  {
    private string productFamiliesString;
    /// <summary>
    /// Starts empty so that ProductFamilies is an empty array, not null, when the XML has no
    /// ProductFamilies element.
    /// </summary>
    private string[] productFamilies = new string[0];

    public string Name { get; set; }

    public string Description { get; set; }

    public string ShortDescription { get; set; }

    public string HomePageLink { get; set; }

    public string Note { get; set; }

    [XmlElement("NoteLink")]
    public ExternalReference NoteLink { get; set; }

    public string ProductCode { get; set; }

    public string ProductGroup { get; set; }

    public string ProductImage { get; set; }

    public string DocumentationUrl { get; set; }

    public string ProductColor { get; set; }

    public int Order { get; set; }

    [XmlElement("ProductFamilies")]
    public string ProductFamiliesString
    {
      get
      {
        return this.productFamiliesString;
      }

      set
      {
        this.productFamiliesString = value;

        // Null or empty text resets the array to empty instead of letting Split produce a single
        // empty entry.
        if (string.IsNullOrEmpty(value))
        {
          this.productFamilies = new string[] { };
          return;
        }

        // Splits on ';' without trimming or dropping blanks: "Web;Desktop" gives two entries,
        // while "Web;;Desktop" gives three with an empty middle one.
        this.productFamilies = value.Split(';');
      }
    }

    /// <summary>
    /// Excluded from serialization; its value is set only through the ProductFamiliesString setter,
    /// and it has no setter of its own.
    /// </summary>
    [XmlIgnore]
    public string[] ProductFamilies
    {
      get
      {
        return this.productFamilies;
      }
    }

    [XmlElement("ExternalReference")]
    public ExternalReference[] ExternalReferences { get; set; }

    [XmlElement]
    public CrossPromotionalDescription CrossPromotionalDescription { get; set; }
  }
}
