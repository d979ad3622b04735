/*
 * Describes one product collection for XmlSerializer. Its name, description, color and code come
 * from attributes, and every repeated ProductCode child element becomes one entry in ProductCodes.
 */
using System.Xml.Serialization;

namespace Telerik.CommonInstaller.ProductInfoService
{
  public class CollectionDetails
  {
    [XmlAttribute]
    public string Name { get; set; }
    [XmlAttribute]
    public string Description { get; set; }
    [XmlAttribute]
    public string Color { get; set; }
    
    [XmlAttribute]
    public string CollectionCode { get; set; }

    [XmlElement("ProductCode")]
    public string[] ProductCodes { get; set; }
  }
}
