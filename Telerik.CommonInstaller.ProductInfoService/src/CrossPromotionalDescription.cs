/*
 * Promotional block of a product entry: a title and text given as child elements, plus one link
 * given as an ExternalReference.
 */
using System.Xml.Serialization;

namespace Telerik.CommonInstaller.ProductInfoService
{
  public class CrossPromotionalDescription
  {
    [XmlElement]
    public string Title { get; set; }
    [XmlElement]
    public string Text { get; set; }

    [XmlElement]
    public ExternalReference Link { get; set; }
  }
}
