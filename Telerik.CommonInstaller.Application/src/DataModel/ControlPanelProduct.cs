/*
 * Describes the control panel as a free product in the utilities group, so it can be handled like
 * any other product version. Its install info holds a single package, looked up by id in the
 * shared installer info repository. Its license is flagged to be hidden.
 */
using System.Collections.Generic;
using System.Linq;
using Telerik.CommonInstaller.DataModels;
using Telerik.CommonInstaller.DataModels.Interfaces;
using Telerik.CommonInstaller.ProductInfoService;

namespace Telerik.CommonInstaller.Application.DataModel
{
    public class ControlPanelProduct : ProductVersionBase
    {
        private const string UtilityGroupName = "UTILITIES";
        private const string ControlPanelPackageId = "ControlPanelPackage";
        private const string ProductName = "Telerik Control Panel";
        private const string ProductCode = "CP";

        /// <summary>
        /// Passes an empty description, no image file name and no version, and sets the launch date
        /// to the current time at the moment of construction.
        /// </summary>
        public ControlPanelProduct()
            : base(ProductName, string.Empty, ProductCode, UtilityGroupName, null, null, System.DateTime.Now, LicenseType.Free, CreateControlPanelInstallInfo(), InstallStrategy.CreateDefault(ProductCode))
        {
            ShouldHideLicense = true;
        }

        private static ProductInstallInfo CreateControlPanelInstallInfo()
        {
            var installerInfoRepository = Telerik.CommonInstaller.ProductInfoService.ProductInfoService.Instance.BaseInstallerInfoRepository;
            // Single throws if the repository holds no package with this id or more than one, so
            // construction fails in either case.
            var installPackage = installerInfoRepository.InstallPackages.Single(x => x.Id == ControlPanelPackageId);
            return new ProductInstallInfo(new List<IInstallPackage> { installPackage });
        }
    }
}
