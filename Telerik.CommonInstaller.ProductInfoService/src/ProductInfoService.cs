/*
 * Singleton that downloads the product catalog, the installer repository and two
 * validation-version documents as XML over HTTP, deserializing each on demand. Each public
 * property fetches its document on first read and caches the result in a field, so later reads
 * make no request. All downloads go through DeserializeRemoteObject. On a WebException it raises
 * ErrorOccurred and repeats the request when a handler sets ShouldRetry; otherwise failures
 * surface as ProductInfoServiceConnectivityException for network errors or
 * ProductInfoServiceException for anything else.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Serialization;
using Telerik.CommonInstaller.DataModels;

namespace Telerik.CommonInstaller.ProductInfoService
{
  public class ProductInfoService
  {
    private static readonly string ProductsResourceName = "ProductsInfo.xml";
    private static readonly string ProductsInstallersResourceName = "InstallerInfoRepository.xml";
    private static readonly string WebInstallerValidationVersionResourceName = "ValidationVersion.xml";
    private static readonly string ControlPanelValidationVersionResourceName = "ControlPanelValidationVersions.xml";

    private static readonly string ResourceBaseUri = "https://www.vendor.example/resources/installer/ReleaseV5/";
    /// <summary>
    /// Each source URI is the shared base plus the resource file name, and the file name alone is
    /// used in error messages.
    /// </summary>
    private static readonly string ProductsSourceUri = ResourceBaseUri + ProductsResourceName;
    private static readonly string ProductsInstallersSourceUri = ResourceBaseUri + ProductsInstallersResourceName;
    private static readonly string WebInstallerValidationVersionSourceUri = ResourceBaseUri + WebInstallerValidationVersionResourceName;
    private static readonly string ControlPanelValidationVersionsSourceUri = ResourceBaseUri + ControlPanelValidationVersionResourceName;
    /// <summary>
    /// The {0} placeholder receives the resource file name, e.g. "Failed to retrieve
    /// ProductsInfo.xml from ProductInfoService."
    /// </summary>
    private static readonly string ConnectivityExceptionFormatString = "Failed to retrieve {0} from ProductInfoService.";

    private static readonly ProductInfoService instance = new ProductInfoService();

    /// <summary>
    /// Caches filled lazily by the properties below; a null field means the download has not yet
    /// succeeded, so a failed fetch is attempted again on the next read.
    /// </summary>
    private ProductsList productsList;
    private InstallerInfoRepository baseInstallerInfoRepository;
    private WebInstallerValidationVersion webInstallerValidationVersion;
    private ControlPanelValidationVersions controlPanenValidationVersions;

    public event EventHandler<ErrorEventArgs> ErrorOccurred;

    public static ProductInfoService Instance
    {
      get { return instance; }
    }

    public InstallerInfoRepository BaseInstallerInfoRepository
    {
      get
      {
        if (this.baseInstallerInfoRepository == null)
        {
          // Initialize runs right after deserialization and before the repository is returned;
          // later reads return the same cached instance without calling it again.
          this.baseInstallerInfoRepository = this.DeserializeRemoteObject<InstallerInfoRepository>(ProductsInstallersSourceUri, ProductsInstallersResourceName);
          this.baseInstallerInfoRepository.Initialize();
        }

        return this.baseInstallerInfoRepository;
      }
    }

    public WebInstallerValidationVersion WebInstallerValidationVersion
    {
      get
      {
        if (this.webInstallerValidationVersion == null)
        {
          this.webInstallerValidationVersion = this.DeserializeRemoteObject<WebInstallerValidationVersion>(WebInstallerValidationVersionSourceUri, WebInstallerValidationVersionResourceName);
        }

        return this.webInstallerValidationVersion;
      }
    }

    public ControlPanelValidationVersions ControlPanelValidationVersions
    {
      get
      {
        if (this.controlPanenValidationVersions == null)
        {
          this.controlPanenValidationVersions = this.DeserializeRemoteObject<ControlPanelValidationVersions>(ControlPanelValidationVersionsSourceUri, ControlPanelValidationVersionResourceName);
        }

        return this.controlPanenValidationVersions;
      }
    }

    internal ProductsList ProductsList
    {
      get
      {
        if (this.productsList == null)
        {
          this.productsList = this.DeserializeRemoteObject<ProductsList>(ProductsSourceUri, ProductsResourceName);
        }

        return this.productsList;
      }
    }

    /// <summary>
    /// Downloads the product list on first use and matches codes case-sensitively with ==. First
    /// throws InvalidOperationException when no product has the given code.
    /// </summary>
    public ProductDetails GetProductDetails(string productCode)
    {
      return (from p in this.ProductsList.Products
              where p.ProductCode == productCode
              select p).First();
    }

    private T DeserializeRemoteObject<T>(string sourceUri, string sourceName)
    {
      try
      {
        // The response and its reader are disposed even when deserialization throws, and the
        // stream is read as UTF-8.
        using (WebResponse response = WebRequest.Create(sourceUri).GetResponse())
        {
          using (StreamReader sr = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
          {
            // A new XmlSerializer is built on each call for the requested type T, whose XML root
            // must match the document's root element or Deserialize throws.
            var xmlSerializer = new XmlSerializer(typeof(T));
            return (T)xmlSerializer.Deserialize(sr);
          }
        }
      }
      catch (WebException e)
      {
        // Retry recurses with the same arguments, so each further failure raises ErrorOccurred
        // again. This stops only when the request succeeds or a handler leaves ShouldRetry false.
        if (this.ShouldRetry(e))
        {
          return this.DeserializeRemoteObject<T>(sourceUri, sourceName);
        }

        // Thrown from inside this catch block, so the sibling catch below does not wrap it a
        // second time.
        throw new ProductInfoServiceConnectivityException(string.Format(ConnectivityExceptionFormatString, sourceName), e);
      }
      catch (Exception e)
      {
        // Non-network failures, such as malformed XML or a root element that does not match T, end
        // here with the same message text.
        throw new ProductInfoServiceException(string.Format(ConnectivityExceptionFormatString, sourceName), e);
      }
    }

    /// <summary>
    /// Returns false when there are no subscribers. Otherwise every handler is invoked with one
    /// shared ErrorEventArgs, so the ShouldRetry value left after the last handler runs decides the
    /// outcome.
    /// </summary>
    private bool ShouldRetry(Exception e)
    {
      if (this.ErrorOccurred == null)
      {
        return false;
      }

      var eventArgs = new ErrorEventArgs(e);
      this.ErrorOccurred(this, eventArgs);
      return eventArgs.ShouldRetry;
    }
  }
}
