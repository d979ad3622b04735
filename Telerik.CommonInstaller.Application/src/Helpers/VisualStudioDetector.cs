/*
 * Finds the studio executable to open after setup. It picks the highest-Order studio-integration
 * global feature that is installed in at least one product with project templates. A product
 * counts when one of its MSI installer infos has a HasProjectTemplates parameter that parses as
 * true. The chosen feature's required condition leads to a registry detection entry in the
 * installer info repository, and that entry's registry value gives the path. All of this runs once
 * in the constructor; the getter only returns the stored wrapper.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Telerik.CommonInstaller.Application.DataModel;
using Telerik.CommonInstaller.Application.DataModel.Features;
using Telerik.CommonInstaller.SystemWrappers.Registry;
using Telerik.CommonInstaller.SystemWrappers.Registry.Interfaces;
using Telerik.CommonInstaller.DataModels.Detection;
using Telerik.CommonInstaller.Application.Helpers;


namespace Telerik.CommonInstaller.Application.Helpers
{
    public class VisualStudioDetector
    {
        private const string HasProjectTemplatesKey = "HasProjectTemplates";

        private readonly IEnumerable<ProductVersion> products;
        private readonly IGlobalFeaturesRetriever globalFeaturesRetriever;
        private readonly IRegistryOperator registryOperator;
        private readonly DataModels.InstallerInfoRepository installerInfoRepository;

        /// <summary>
        /// Stays null when no feature matches, so callers of the getter must handle null.
        /// </summary>
        private VisualStudioWrapper latestStudioWithTelerikProjectTemplates;

        /// <summary>
        /// Default wiring: a new retriever and registry operator, plus the installer info
        /// repository of the shared ConfigurationInfoService instance.
        /// </summary>
        public VisualStudioDetector(IEnumerable<ProductVersion> products)
            : this(products, new GlobalFeaturesRetriever(), new RegistryOperator(), DataAccess.ConfigurationInfoService.Instance.InstallerInfoRepository)
        {
        }

        public VisualStudioDetector(IEnumerable<ProductVersion> products, IGlobalFeaturesRetriever globalFeaturesRetriever, IRegistryOperator registryOperator, DataModels.InstallerInfoRepository installerInfoRepository)
        {
            this.products = products;
            this.globalFeaturesRetriever = globalFeaturesRetriever;
            this.registryOperator = registryOperator;
            this.installerInfoRepository = installerInfoRepository;

            // Detection runs here, so constructing the detector reads the registry and can throw
            // ArgumentException for an invalid path.
            InitializeStudiosWithTelerikProjectTemplates();
        }

        public VisualStudioWrapper GetLatestStudioWithTelerikProjectTemplates()
        {
            return latestStudioWithTelerikProjectTemplates;
        }

        private void InitializeStudiosWithTelerikProjectTemplates()
        {
            var visualStudioIntegrationGlobalFeatures = globalFeaturesRetriever.VisualStudioIntegrationGlobalFeatures
                                        .OrderByDescending(x => x.Order);
            var productsWithProjectTemplates = GetProductsWithProjectTemplates();

            // Features are visited highest Order first, and the loop stops at the first installed
            // one, so no lower-Order feature is examined after a match.
            foreach (var feature in visualStudioIntegrationGlobalFeatures)
            {
                var isVisualStudioIntegrationPresent = productsWithProjectTemplates.Any(p => p.VisibleFeatureSet.VisibleFeatures.Any(f => f.GlobalFeatureId == feature.Id && f.IsInstalled));
                if (isVisualStudioIntegrationPresent)
                {
                    // Detections are matched by Id against the feature's required condition, and
                    // only a RegistryDetectionInfo survives the as-cast.
                    var detectionInfo = installerInfoRepository.Detections
                                                        .FirstOrDefault(x => x.Id == feature.RequiredCondition.Id) as RegistryDetectionInfo;
                    var path = GetVisualStudioPath(detectionInfo);

                    latestStudioWithTelerikProjectTemplates = new VisualStudioWrapper(path);

                    break;
                }
            }
        }

        private IEnumerable<ProductVersion> GetProductsWithProjectTemplates()
        {
            List<ProductVersion> result = new List<ProductVersion>();
            foreach (ProductVersion product in products)
            {
                bool hasProjectTemplates = CheckProductHasProjectTemplates(product);
                if (hasProjectTemplates)
                {
                    result.Add(product);
                }
            }
            return result;
        }

        private bool CheckProductHasProjectTemplates(ProductVersion product)
        {
            var hasProjectTemplates = false;

            // Only installers implementing IMsiInstallerInfo are inspected; other installer kinds
            // never mark a product as having templates.
            var msiInstallerInfos = product.InstallInfo.InstallPackages.Where(x => x.Installer is Telerik.CommonInstaller.DataModels.Interfaces.IMsiInstallerInfo)
                                                      .Select(x => x.Installer as Telerik.CommonInstaller.DataModels.Interfaces.IMsiInstallerInfo);
            foreach (var msiInstallerInfo in msiInstallerInfos)
            {
                if (msiInstallerInfo.AdditionalParameters.ContainsKey(HasProjectTemplatesKey))
                {
                    // bool.TryParse accepts "true" in any letter case. An unparseable value leaves
                    // the flag false, and the next installer is checked.
                    bool.TryParse(msiInstallerInfo.AdditionalParameters[HasProjectTemplatesKey], out hasProjectTemplates);
                }

                if (hasProjectTemplates) break;
            }

            return hasProjectTemplates;
        }

        private string GetVisualStudioPath(RegistryDetectionInfo detectionInfo)
        {
            var registryRoot = RegistryHelper.ConvertToRegistryRoot(detectionInfo.RegistryType);
            var registryPlatform = RegistryHelper.ConvertToRegistryPlatform(detectionInfo.RegistryPlatform);
            var registryKey = registryOperator.OpenRegistryKey(registryRoot, registryPlatform, detectionInfo.RegistryKey);
            // The value is read with an as-cast, so a non-string value gives null, which then goes
            // to PathValidator.
            var path = registryKey.GetValue(detectionInfo.RegistryValueName) as string;
            var isPathValid = PathValidator.IsPathValid(path);
            // An invalid path throws ArgumentException carrying the path, and it propagates out of
            // the constructor.
            if (!isPathValid)
            {
                var message = string.Format("Path is not valid: {0}", path);
                throw new ArgumentException(message);
            }
            return path;
        }
    }
}
