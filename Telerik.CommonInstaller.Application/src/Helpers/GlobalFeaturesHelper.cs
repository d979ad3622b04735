/*
 * Process-wide singleton that, on first access, wraps the repository's global features in
 * GlobalFeature objects and keeps that array for every later read.
 */
using System.Collections.Generic;
using System.Linq;
using Telerik.CommonInstaller.Application.DataModel.Features;
using Telerik.CommonInstaller.DataModels.Installation.Features;
using Telerik.CommonInstaller.ProductInfoService;

namespace Telerik.CommonInstaller.Application.Helpers
{
    public class GlobalFeaturesHelper
    {
        private static readonly GlobalFeaturesHelper instance;
  
        private IEnumerable<GlobalFeature> globalFeatures;

        static GlobalFeaturesHelper()
        {
            instance = new GlobalFeaturesHelper();
        }
        
        private GlobalFeaturesHelper()
        {
        }

        public static GlobalFeaturesHelper Instance
        {
            get
            {
                return instance;
            }
        }

        public IEnumerable<GlobalFeature> GlobalFeatures
        {
            get
            {
                if (this.globalFeatures == null)
                {
                    // The array is built once and reused, so features added to the repository
                    // later are not picked up through this property.
                    this.globalFeatures = GetGlobalFeatures();
                }

                return this.globalFeatures;
            }
        }

        private IList<GlobalFeature> GetGlobalFeatures()
        {
            // ToArray materializes the projection, so each GlobalFeature is created once rather
            // than on every enumeration.
            return Telerik.CommonInstaller.ProductInfoService.ProductInfoService.Instance.BaseInstallerInfoRepository.GlobalFeatures.Select(
                x =>
                {
                    return new GlobalFeature(x);
                }).ToArray();
        }
    }
}
