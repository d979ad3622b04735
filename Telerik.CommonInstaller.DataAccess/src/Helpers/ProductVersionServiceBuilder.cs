using System.ServiceModel;

namespace Telerik.CommonInstaller.DataAccess.Helpers
{
    /// <summary>
    /// Creates the product version service client from the binding and endpoint of the embedded
    /// ProductVersionService.config.
    /// </summary>
    public static class ProductVersionServiceBuilder
    {
        public static ProductVersionServiceClient CreateProductVersionServiceClient()
        {
            var configReader = new ProductVersionServiceConfigReader(ProductVersionServiceConfigReader.LoadConfiguration());

            var binding = new BasicHttpBinding();
            configReader.GetBasicHttpBindingElement().ApplyConfiguration(binding);
            var endpointAddress = new EndpointAddress(configReader.GetChannelEndpointElement().Address);

            return new ProductVersionServiceClient(binding, endpointAddress);
        }
    }
}
