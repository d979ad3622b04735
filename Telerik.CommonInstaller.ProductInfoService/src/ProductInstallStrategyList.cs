/*
 * Root of the ProductInstallStrategies XML document, where each ProductInstallStrategy child
 * element deserializes into one InstallStrategy.
 */
using System.Xml.Serialization;
using Telerik.CommonInstaller.DataModels;

namespace Telerik.CommonInstaller.ProductInfoService
{
  [XmlRoot("ProductInstallStrategies")]
  public class ProductInstallStrategyList
  {
    [XmlElement("ProductInstallStrategy")]
    public InstallStrategy[] ProductInstallStrategies { get; set; }
  }
}
