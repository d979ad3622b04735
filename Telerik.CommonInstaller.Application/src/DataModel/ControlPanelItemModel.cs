/*
 * Holds the control-panel view of one product. It combines descriptive details from ProductDetails
 * with sub-items for the latest, latest stable and latest beta versions, and it derives the list
 * of ProductActions to offer. Create builds the model and calls RefreshState. RefreshState
 * refreshes the sub-items, asks the version detector for the latest installed version, and then
 * turns GetProductActions into the Actions array. The offered actions depend on that installed
 * version, the latest version's license type, whether the license is active, and
 * installation-blocking issues. The installed version must be set before the actions are computed,
 * because GetProductActions reads it.
 */
using System.Collections.Generic;
using System.Linq;
using Telerik.CommonInstaller.Application.Actions.ProductActions;
using Telerik.CommonInstaller.Application.DataModel.ProductVersionDetection;
using Telerik.CommonInstaller.Application.Helpers;

namespace Telerik.CommonInstaller.Application.DataModel
{
    public class ControlPanelItemModel
    {
        /// <summary>
        /// The detector supplies the latest installed version and tells whether several versions
        /// are installed.
        /// </summary>
        private readonly IProductVersionDetector productVersionDetector;
        private readonly QuickStartLinkHelper quickStartLinkHelper;

        /// <summary>
        /// With this constructor, stable and beta are null. Install and update then target
        /// LatestVersion, and a beta install is never offered.
        /// </summary>
        protected ControlPanelItemModel(ProductDetails details, ControlPanelSubItemModel latestVersion, IEnumerable<ControlPanelSubItemModel> allVersionsCollection, bool isLicenseActive, IProductVersionDetector productVersionDetector, QuickStartLinkHelper quickStartLinkHelper, ProductFamily productFamily)
            : this(details, latestVersion, null, null, allVersionsCollection, isLicenseActive, productVersionDetector, quickStartLinkHelper, productFamily)
        {
        }

        protected ControlPanelItemModel(ProductDetails details, ControlPanelSubItemModel latestVersion, 
                                        ControlPanelSubItemModel latestStableVersion, ControlPanelSubItemModel latestBetaVersion,
                                        IEnumerable<ControlPanelSubItemModel> allVersionsCollection, bool isLicenseActive, 
                                        IProductVersionDetector productVersionDetector, QuickStartLinkHelper quickStartLinkHelper, ProductFamily productFamily)
        {
            this.LatestVersion = latestVersion;
            this.LatestStableVersion = latestStableVersion;
            this.LatestBetaVersion = latestBetaVersion;
            this.AllVersionsCollection = allVersionsCollection;
            this.Name = details.Name;
            this.Description = details.Description;
            this.Group = details.ProductGroup;
            this.ImageFileName = details.ImageFileName;
            this.Code = details.ProductCode;
            this.Note = details.Note;
            this.NoteLink = details.NoteLink;
            this.Color = details.Color;
            this.ExternalReferences = details.ExternalReferences;
            this.IsLicenseActive = isLicenseActive;
            this.productVersionDetector = productVersionDetector;
            this.quickStartLinkHelper = quickStartLinkHelper;
            this.ProductFamily = productFamily;

            // Without a cross-promotional description, the flyout properties stay null.
            if (details.CrossPromotionalDescription != null)
            {
                this.FlyoutTitle = details.CrossPromotionalDescription.Title;
                this.FlyoutText = details.CrossPromotionalDescription.Text;
                this.FlyoutLink = details.CrossPromotionalDescription.Link;
            }
        }

        public string Name { get; set; }

        public string Description { get; set; }

        public string Group { get; set; }

        /// <summary>
        /// This is the license type of the latest available version, not the installed one. It
        /// drives the trial, renew and update checks.
        /// </summary>
        public virtual LicenseType LicenseType
        {
            get
            {
                return this.LatestVersion.LicenseType;
            }
        }

        public virtual ControlPanelSubItemModel LatestVersion { get; private set; }
        
        public virtual ControlPanelSubItemModel LatestStableVersion { get; private set; }

        public virtual ControlPanelSubItemModel LatestBetaVersion { get; private set; }

        public virtual IEnumerable<ControlPanelSubItemModel> AllVersionsCollection { get; private set; }

        public string Note { get; private set; }

        public Link NoteLink { get; private set; }

        public string Color { get; private set; }

        public Link[] ExternalReferences { get; private set; }

        /// <summary>
        /// Stays null until RefreshState runs. Create runs it, but the protected constructors do
        /// not.
        /// </summary>
        public virtual IList<ProductAction> Actions { get; private set; }

        public bool IsLicenseActive { get; private set;}

        public virtual IInstalledProductVersion LatestInstalledProductVersion { get; protected set; }

        public virtual ProductFamily ProductFamily { get; private set; }

        public Link FlyoutLink { get; private set; }

        public string FlyoutText { get; private set; }

        public string FlyoutTitle { get; private set; }

        public string ImageFileName { get; set; }

        public string Code { get; set; }

        /// <summary>
        /// Asks the detector on every read; the answer is not cached.
        /// </summary>
        public bool MultipleVersionsInstalled 
        {
            get
            {
                return this.productVersionDetector.CheckMultipleVersionsInstalled();
            }
        }

        public static ControlPanelItemModel Create(ProductDetails details, ControlPanelSubItemModel latestVersion, 
                        ControlPanelSubItemModel latestStableVersion, ControlPanelSubItemModel latestBetaVersion, 
                        IEnumerable<ControlPanelSubItemModel> allVersions, bool isLicenseActive, IProductVersionDetector productVersionDetector, ProductFamily productFamily)
        {
            var controlPanelItemModel = new ControlPanelItemModel(details, latestVersion, latestStableVersion, latestBetaVersion, allVersions, isLicenseActive, productVersionDetector, new QuickStartLinkHelper(), productFamily);
            // Refreshes straight away, so a model returned from Create already has its installed
            // version and actions filled in.
            controlPanelItemModel.RefreshState();

            return controlPanelItemModel;
        }

        /// <summary>
        /// Returns actions in this order: quick-start link, buy, renew, then install-related
        /// actions. The method is a lazy iterator, so it reads the current state each time it is
        /// enumerated. RefreshState takes a snapshot of it with ToArray.
        /// </summary>
        public virtual IEnumerable<ProductAction> GetProductActions()
        {
            // Get the first available quick start link from this product
            if (this.LatestInstalledProductVersion != null && this.LatestInstalledProductVersion is ProductVersion)
            {
                var quickStartLink = this.quickStartLinkHelper.GetQuickStartLink((ProductVersion) this.LatestInstalledProductVersion);
                if (quickStartLink != null)
                {
                    yield return new ProductQuickStartLinkAction((ProductVersion) this.LatestInstalledProductVersion, quickStartLink.LinkTitle, quickStartLink.LinkPath);
                }
            }

            // A latest version licensed as a trial offers a purchase.
            if (this.LicenseType == LicenseType.Trial)
            {
                yield return new ProductBuyAction(this.LatestVersion.ProductVersion);
            }

            // An expired purchased license offers a renewal.
            if (this.CheckHasExpired())
            {
                yield return new ProductRenewAction(this.LatestVersion.ProductVersion);
            }

            if (!this.LatestVersion.HasInstallationBlockingIssues)
            {
                // When nothing is detected as installed, the only install-related action is the
                // install in the else branch.
                if (this.LatestInstalledProductVersion != null)
                {
                    if (this.CheckShouldOfferUpdate())
                    {
                        yield return this.CreateProductUpdateAction();
                    }

                    // A trial installation with a purchased latest version stops here. Only the
                    // update, which CheckShouldOfferUpdate allows for a trial at the same or an
                    // earlier launch date, can come before this point. Repair, modify, uninstall
                    // and beta are all skipped.
                    if (this.LatestInstalledProductVersion is ProductVersion && ((ProductVersion)this.LatestInstalledProductVersion).LicenseType == LicenseType.Trial && this.LatestVersion.LicenseType == LicenseType.Purchase)
                    {
                        yield break;
                    }
                    else if (this.LatestInstalledProductVersion is ProductVersion && !this.productVersionDetector.CheckMultipleVersionsInstalled())
                    {
                        if (((ProductVersion) this.LatestInstalledProductVersion).ShouldOfferRepair)
                        {
                            yield return new ProductRepairAction((ProductVersion) this.LatestInstalledProductVersion);
                        }

                        if (this.LatestVersion.ProductVersion.CheckHasVisibleFeatures((ProductVersion) this.LatestInstalledProductVersion))
                        {
                            yield return new ProductModifyAction((ProductVersion) this.LatestInstalledProductVersion);
                        }

                        yield return new ProductUninstallAction((ProductVersion) this.LatestInstalledProductVersion);
                    }
                    else
                    {
                        // With an undetermined installation, or several installed versions, a
                        // single uninstall-all on the latest version is offered instead.
                        yield return new ProductUninstallAllAction(this.LatestVersion.ProductVersion);
                    }

                    if (this.CheckShouldOfferInstallBetaAction())
                    {
                        yield return new ProductInstallAction(this.LatestBetaVersion.ProductVersion);
                    }
                }
                else
                {
                    // The install targets the stable version if there is one, and otherwise the
                    // latest version.
                    yield return this.CreateProductInstallAction();
                }
            }

            // When installation is blocked but an undetermined version is present, removing it
            // with uninstall-all is still offered.
            if (this.LatestVersion.HasInstallationBlockingIssues && this.LatestInstalledProductVersion is IUndeterminedProductVersion)
            {
                yield return new ProductUninstallAllAction(this.LatestVersion.ProductVersion);
            }
        }

        public void RefreshState()
        {
            this.LatestVersion.RefreshState();

            // The latest sub-item is already refreshed, so it is left out here. Except also skips
            // repeated sub-items, so each distinct one is refreshed once.
            foreach (var subItem in this.AllVersionsCollection.Except(new[] { this.LatestVersion }).ToArray())
            {
                subItem.RefreshState();
            }

            // This must come before the next line, because computing the actions reads the
            // installed version.
            this.LatestInstalledProductVersion = this.GetLatestInstalledProduct();

            this.Actions = this.GetProductActions().ToArray();
        }

        /// <summary>
        /// Expired means a purchased license that is no longer active. Trial and free licenses
        /// never count as expired.
        /// </summary>
        public bool CheckHasExpired()
        {
            return this.LicenseType == LicenseType.Purchase && !this.IsLicenseActive;
        }

        /// <summary>
        /// Compares the installed version with the stable version, or with the latest when there is
        /// no stable one. For Trial, an older trial qualifies. For Free, any older version
        /// qualifies. For Purchase, an older version qualifies, and so does an installed trial
        /// whose launch date is the same or earlier. Any other license type throws
        /// InvalidOperationException. An undetermined installation qualifies for four of the
        /// installer relations.
        /// </summary>
        internal bool CheckShouldOfferUpdate()
        {
            var latestVersion = this.LatestStableVersion != null ? this.LatestStableVersion : this.LatestVersion;

            var determinedVersion = this.LatestInstalledProductVersion as IDeterminedProductVersion;
            if (determinedVersion != null)
            {
                switch (this.LicenseType)
                {
                    case LicenseType.Trial:
                        return determinedVersion.LaunchDate < latestVersion.LaunchDate && determinedVersion.LicenseType == LicenseType.Trial;
                    case LicenseType.Free:
                        return determinedVersion.LaunchDate < latestVersion.LaunchDate;
                    case LicenseType.Purchase:
                        return (determinedVersion.LicenseType == LicenseType.Trial && determinedVersion.LaunchDate <= latestVersion.LaunchDate)
                                    || determinedVersion.LaunchDate < latestVersion.LaunchDate;
                    default:
                        throw new System.InvalidOperationException();
                }
            }

            var undeterminedVersion = this.LatestInstalledProductVersion as IUndeterminedProductVersion;
            return undeterminedVersion != null && 
                (undeterminedVersion.Relation == RelatedInstallerDetector.InstallerRelation.ParallelPreviousVersion || 
                 undeterminedVersion.Relation == RelatedInstallerDetector.InstallerRelation.PreviousVersion || 
                 undeterminedVersion.Relation == RelatedInstallerDetector.InstallerRelation.ConflictingVersion || 
                 undeterminedVersion.Relation == RelatedInstallerDetector.InstallerRelation.Identical);
        }

        protected virtual IInstalledProductVersion GetLatestInstalledProduct()
        {
            return this.productVersionDetector.GetLatestInstalledProductVersion();
        }

        /// <summary>
        /// The update targets the stable version when one exists, just as the install does.
        /// </summary>
        private ProductAction CreateProductUpdateAction()
        {
            if (this.LatestStableVersion == null)
            {
                return new ProductUpdateAction(this.LatestVersion.ProductVersion);
            }

            return new ProductUpdateAction(this.LatestStableVersion.ProductVersion);
        }

        private ProductAction CreateProductInstallAction()
        {
            if (this.LatestStableVersion == null)
            {
                return new ProductInstallAction(this.LatestVersion.ProductVersion);
            }
            else
            {
                return new ProductInstallAction(this.LatestStableVersion.ProductVersion);
            }
        }

        /// <summary>
        /// Offers a beta when a beta and a stable version both exist, the beta was launched after
        /// the stable version, and the beta's ProductVersion is not the installed object itself.
        /// That last test compares references, not values.
        /// </summary>
        private bool CheckShouldOfferInstallBetaAction()
        {
            if (this.LatestBetaVersion != null && 
                this.LatestStableVersion != null &&
                !object.ReferenceEquals(this.LatestBetaVersion.ProductVersion, this.LatestInstalledProductVersion) &&
                this.LatestBetaVersion.LaunchDate > this.LatestStableVersion.LaunchDate)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
