using System;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.ServiceModel.Configuration;

namespace Telerik.CommonInstaller.DataAccess
{
	/// <summary>
	/// Represents a <see cref="Configuration"/> reader for the product version service
	/// </summary>
	internal class ProductVersionServiceConfigReader
	{
		private const string ProductVersionServiceConfigResourceId = "Telerik.CommonInstaller.DataAccess.ProductVersionService.config";
		private const string BindingElementPath = "system.serviceModel/bindings";
		private const string EndpointElementPath = "system.serviceModel/client";
        private const string BindingName = "BasicHttpBinding_IProductVersionService";

		private System.Configuration.Configuration configuration;

		/// <summary>
		/// Initializes a new instance of the product version service <see cref="ProductVersionServiceConfigReader"/> object
		/// </summary>
		public ProductVersionServiceConfigReader(System.Configuration.Configuration configuration)
		{
			this.configuration = configuration;
		}
        
		/// <summary>
		/// Loads the product version service <see cref="Configuration"/>
		/// </summary>
		public static System.Configuration.Configuration LoadConfiguration()
		{
			// The embedded config is copied to a temp file because OpenMappedExeConfiguration only
			// reads from disk; the file is not deleted here.
			var filePath = Path.GetTempFileName();

            var assembly = Assembly.GetExecutingAssembly();
			using (var stream = assembly.GetManifestResourceStream(ProductVersionServiceConfigResourceId))
			{
				using (var file = File.Open(filePath, FileMode.Create, FileAccess.Write))
				{
					// Assumes the resource exists and fits in an int; a single Read call is relied
					// on to fill the whole buffer.
					var length = (int)stream.Length;
					var bytes = new byte[length];
					stream.Read(bytes, 0, length);
					file.Write(bytes, 0, length);
				}
			}

			var fileMap = new ExeConfigurationFileMap
			{
				ExeConfigFilename = filePath
			};

			// ConfigurationUserLevel.None opens only the mapped file, without user-level
			// overrides.
			return ConfigurationManager.OpenMappedExeConfiguration(fileMap, ConfigurationUserLevel.None);
		}

		/// <summary>
		/// Gets the product version service <see cref="BasicHttpBindingElement"/>
		/// </summary>
		public BasicHttpBindingElement GetBasicHttpBindingElement()
		{
			var bindingSection = (BindingsSection)this.configuration.GetSection(BindingElementPath);

			// Bindings are matched by name; the first match wins if names repeat.
			foreach (BasicHttpBindingElement bindingElement in bindingSection.BasicHttpBinding.Bindings)
			{
				if (bindingElement.Name == BindingName)
					return bindingElement;
			}

			throw new ApplicationException("Unable to find ProductVersionService binding");
		}

		/// <summary>
		/// Gets the product version service <see cref="ChannelEndpointElement"/>
		/// </summary>
		public ChannelEndpointElement GetChannelEndpointElement()
		{
			// The endpoint is looked up under the same name as the binding, so both entries in the
			// config must share it.
			var clientSection = (ClientSection)this.configuration.GetSection(EndpointElementPath);

			foreach (ChannelEndpointElement endpointElement in clientSection.Endpoints)
			{
				if (endpointElement.Name == BindingName)
					return endpointElement;
			}

			throw new ApplicationException("Unable to find ProductVersionService endpoint");
		}
	}
}
