/*
 * Root of the Products XML document, where each Product child element becomes one ProductDetails
 * entry.
 */
using System.Xml.Serialization;

namespace Telerik.CommonInstaller.ProductInfoService
{
  [XmlRoot("Products")]
  public class ProductsList
  {
    [XmlElement("Product")]
    public ProductDetails[] Products { get; set; }
  }
}
