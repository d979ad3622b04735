/*
 * Singleton that looks up how a product should be installed, using an XML list read from a
 * Resources folder next to the executing assembly. The file is loaded on the first lookup and
 * cached. Products without an entry get a default strategy built from their code.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using Telerik.CommonInstaller.DataModels;
using Telerik.CommonInstaller.DataModels.Interfaces;

namespace Telerik.CommonInstaller.ProductInfoService
{
  public class ProductInstallStrategyService
  {
    /// <summary>
    /// Relative to the assembly's folder and written with a Windows backslash separator.
    /// </summary>
    private static readonly string productInstallStrategiesPath = @"Resources\ProductInstallStrategies.xml";

    private static readonly ProductInstallStrategyService instance = new ProductInstallStrategyService();

    private ProductInstallStrategyList productInstallStrategyList = null;

    /// <summary>
    /// Private, so Instance is the only way to obtain the service.
    /// </summary>
    private ProductInstallStrategyService()
    {
    }

    public static ProductInstallStrategyService Instance
    {
      get
      {
        return instance;
      }
    }

    protected ProductInstallStrategyList ProductInstallStrategyList
    {
      get
      {
        // A missing or unreadable file makes File.OpenRead or Deserialize throw here; the cache
        // then stays null, so the next lookup tries again.
        if (this.productInstallStrategyList == null)
        {
          string assemblyFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
          string productsInstallStrategyPath = Path.Combine(assemblyFolder, productInstallStrategiesPath);

          this.productInstallStrategyList = DeserializeObject<ProductInstallStrategyList>(productsInstallStrategyPath);
        }

        return productInstallStrategyList;
      }
    }

    private T DeserializeObject<T>(string filePath)
    {
      var xmlSerializer = new XmlSerializer(typeof(T));
      using (var stream = File.OpenRead(filePath))
      {
        return (T)xmlSerializer.Deserialize(stream);
      }
    }

    /// <summary>
    /// Matches codes case-sensitively and takes the first matching entry. An unlisted code falls
    /// through ?? to InstallStrategy.CreateDefault with that same code.
    /// </summary>
    public IInstallStrategy GetProductInstallStrategy(string productCode)
    {
      return this.ProductInstallStrategyList.ProductInstallStrategies.Where(s => s.ProductCode == productCode).FirstOrDefault()
        ?? InstallStrategy.CreateDefault(productCode);
    }
  }
}
