/*
 * Control panel entry for a product that puts a project manager start action ahead of the base
 * class's product actions whenever a concrete ProductVersion is installed. The short constructor
 * supplies a new QuickStartLinkHelper and the shared dependency container. The full constructor
 * stores the container and then refreshes state.
 */
using System.Collections.Generic;
using Microsoft.Practices.Unity;
using Telerik.CommonInstaller.Application.Actions.ProductActions;
using Telerik.CommonInstaller.Application.Helpers;
using Telerik.CommonInstaller.DataModels.Control;

namespace Telerik.CommonInstaller.Application.DataModel
{
    public class ControlPanelSitefinityItemModel : ControlPanelItemModel
    {
        public ControlPanelSitefinityItemModel(ProductDetails details, ControlPanelSubItemModel latestVersion, IEnumerable<ControlPanelSubItemModel> allVersionsCollection, bool isLicenseActive, IProductVersionDetector productVersionDetector, ProductFamily productFamily)
            : this(details, latestVersion, allVersionsCollection, isLicenseActive, productVersionDetector, new QuickStartLinkHelper(), productFamily, DependenciesContainer.Instance)
        {
        }

        public ControlPanelSitefinityItemModel(ProductDetails details, ControlPanelSubItemModel latestVersion, IEnumerable<ControlPanelSubItemModel> allVersionsCollection, bool isLicenseActive, IProductVersionDetector productVersionDetector, QuickStartLinkHelper quickStartLinkHelper, ProductFamily productFamily, IUnityContainer dependenciesContainer)
            : base(details, latestVersion, allVersionsCollection, isLicenseActive, productVersionDetector, quickStartLinkHelper, productFamily)
        {
            this.dependenciesContainer = dependenciesContainer;
            this.RefreshState();
        }

        /// <summary>
        /// An iterator, so its body runs only when the result is enumerated, and each enumeration
        /// creates a new start action.
        /// </summary>
        public override IEnumerable<ProductAction> GetProductActions()
        {
            // The as test also rejects null, so only a latest installed version whose runtime type
            // is ProductVersion gets the start action.
            if (this.LatestInstalledProductVersion != null && this.LatestInstalledProductVersion as ProductVersion != null)
            {
                var projectManagerStartAction = new SitefinityProjectManagerStartAction((ProductVersion)this.LatestInstalledProductVersion);
                // BuildUp injects the registered dependencies into the existing action; when
                // ISitefinityProjectManager is not registered, the action is yielded as
                // constructed.
                if (this.dependenciesContainer.IsRegistered<ISitefinityProjectManager>())
                {
                    this.dependenciesContainer.BuildUp(projectManagerStartAction);
                }

                yield return projectManagerStartAction;
            }

            // The base class's actions always follow the start action.
            foreach (var action in base.GetProductActions())
            {
                yield return action;
            }
        }

        private readonly IUnityContainer dependenciesContainer;
    }
}
