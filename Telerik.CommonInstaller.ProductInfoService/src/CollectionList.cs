/*
 * Root of a Collections XML document, where each Collection child element deserializes into one
 * CollectionDetails entry.
 */
using System.Xml.Serialization;

namespace Telerik.CommonInstaller.ProductInfoService
{
  [XmlRoot("Collections")]
  public class CollectionList
  {
    [XmlElement("Collection")]
    public CollectionDetails[] Collections { get; set; }
  }
}
