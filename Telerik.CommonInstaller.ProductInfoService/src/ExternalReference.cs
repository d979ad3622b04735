/*
 * A titled link read from the Title and Url attributes, used for note links, product references
 * and promotional links.
 */
using System.Xml.Serialization;

namespace Telerik.CommonInstaller.ProductInfoService
{
  public class ExternalReference
  {
    [XmlAttribute]
    public string Title { get; set; }
    
    [XmlAttribute]
    public string Url { get; set; }
  }
}
