/*
 * Models one product as listed in the control panel, combining catalog data passed at construction
 * with the installed state that an IProductVersionDetector reports. Create builds the instance and
 * then calls RefreshState. RefreshState first reads the latest installed version and only then
 * builds Actions from GetProductActions, because the choice of actions depends on that installed
 * version. The optional note link and cross-promotional link are wrapped as Link objects, and the
 * external references become a title-to-URL dictionary.
 */
using System.Collections.Generic;
using System.Linq;
using Telerik.CommonInstaller.Application.Actions.ProductActions;
using Telerik.CommonInstaller.Application.DataModel.ProductVersionDetection;
using Telerik.CommonInstaller.Application.Helpers;
using Telerik.CommonInstaller.DataModels.Interfaces;
using Telerik.CommonInstaller.ProductInfoService;

namespace Telerik.CommonInstaller.Application.DataModel.ControlPanel
{
    public class ControlPanelProductVersion : ProductVersionBase
    {
        private readonly IProductVersionDetector productVersionDetector;

        /// <summary>
        /// Protected, so callers go through Create or a subclass, and the instance gets its state
        /// refreshed before use.
        /// </summary>
        protected ControlPanelProductVersion(string name, string description, string note, ExternalReference noteLink,
            string code, string productGroup, string imageFileName, LicenseType licenseType, string version,
            System.DateTime launchDate, IInstallInfo installInfo, IInstallStrategy installStrategy,
            bool isLicenseActive, string productColor, int order, ExternalReference[] externalReferences,
            IProductVersionDetector productVersionDetector, IList<ProductFamily> productFamilies, CrossPromotionalDescription crossPromotionalDescription)
            : base(name, description, code, productGroup, imageFileName, version, launchDate, licenseType, installInfo,
            installStrategy)
        {
            Note = note;
            // Stays null when no note link is given.
            NoteLink = this.GetLink(noteLink);
            Order = order;
            Color = productColor;
            IsLicenseActive = isLicenseActive;
            this.productVersionDetector = productVersionDetector;
            // Titles become dictionary keys, so two references with the same title, or a null
            // title, make Dictionary.Add throw here.
            ExternalReferences = CreateExternalResourcesDictionary(externalReferences);
            ProductFamilies = productFamilies;

            // Without a cross-promotional description the three Flyout properties stay null.
            if (crossPromotionalDescription != null)
            {
                this.FlyoutTitle = crossPromotionalDescription.Title;
                this.FlyoutText = crossPromotionalDescription.Text;
                this.FlyoutLink = GetLink(crossPromotionalDescription.Link);
            }
        }

        public string Note { get; private set; }

        public Link NoteLink { get; private set; }

        public string Color { get; private set; }

        public int Order { get; private set; }

        public Dictionary<string, string> ExternalReferences { get; private set; }

        /// <summary>
        /// Assigned only by RefreshState, as a materialized array of GetProductActions.
        /// </summary>
        public virtual IList<Actions.ProductActions.ProductAction> Actions { get; private set; }

        public bool IsLicenseActive { get; private set; }

        /// <summary>
        /// Null means the detector found no installed version, which makes GetProductActions offer
        /// Install.
        /// </summary>
        public virtual IInstalledProductVersion LatestInstalledProductVersion { get; protected set; }

        public virtual IList<ProductFamily> ProductFamilies { get; private set; }

        public Link FlyoutLink { get; private set; }

        public string FlyoutText { get; private set; }

        public string FlyoutTitle { get; private set; }

        public static ControlPanelProductVersion Create(string name, string description, string note, ExternalReference noteLink,
            string code, string productGroup, string imageFileName, LicenseType licenseType, string version,
            System.DateTime launchDate, IInstallInfo installInfo, IInstallStrategy installStrategy,
            bool isLicenseActive, string productColor, int order, ExternalReference[] externalReferences,
            IProductVersionDetector productVersionDetector, IList<ProductFamily> productFamilies, CrossPromotionalDescription crossPromotionalDescription)
        {
            var pv = new ControlPanelProductVersion(name, description, note, noteLink, code, productGroup,
                imageFileName, licenseType, version, launchDate, installInfo, installStrategy, isLicenseActive,
                productColor, order, externalReferences, productVersionDetector, productFamilies, crossPromotionalDescription);

            // Fills LatestInstalledProductVersion and Actions before the instance is handed out.
            pv.RefreshState();

            return pv;
        }

        /// <summary>
        /// Yields the actions in a fixed order: Buy for a trial, Renew for an expired purchase,
        /// then nothing more if installation is blocked. Install is yielded alone when nothing is
        /// installed; otherwise Update, Repair, Modify and Uninstall follow. For example, an
        /// uninstalled trial with no blocking issues yields Buy then Install.
        /// </summary>
        public virtual IEnumerable<ProductAction> GetProductActions()
        {
            if (LicenseType == LicenseType.Trial)
            {
                yield return new ProductBuyAction(this);
            }

            if (CheckHasExpired())
            {
                yield return new ProductRenewAction(this);
            }

            // Buy and Renew have already been yielded, so they stay available even when
            // installation is blocked.
            if (HasInstallationBlockingIssues)
            {
                yield break;
            }

            if (LatestInstalledProductVersion == null)
            {
                yield return new ProductInstallAction(this);
                yield break;
            }

            if (CheckShouldOfferUpdate())
            {
                yield return new ProductUpdateAction(this);
            }

            // Repair, Modify and Uninstall target the installed version rather than this catalog
            // entry; if that version is not a ProductVersionBase, only Update can have been
            // offered.
            var pb = LatestInstalledProductVersion as ProductVersionBase;
            if (pb != null)
            {
                if (CheckShouldOfferRepair(pb))
                {
                    yield return new ProductRepairAction(pb);
                }

                if (CheckHasVisibleFeatures(pb))
                {
                    yield return new ProductModifyAction(pb);
                }

                yield return new ProductUninstallAction(pb);
            }
        }

        public override void RefreshState()
        {
            base.RefreshState();

            this.LatestInstalledProductVersion = this.GetLatestInstalledProduct();
            this.Actions = GetProductActions().ToArray();
        }

        /// <summary>
        /// Only a purchased license can expire here; Trial and Free licenses never count as
        /// expired.
        /// </summary>
        public bool CheckHasExpired()
        {
            return this.LicenseType == LicenseType.Purchase && !this.IsLicenseActive;
        }

        /// <summary>
        /// For a detected version with known license data, compares launch dates by this product's
        /// license type. Trial updates only an older trial, and Free updates anything older.
        /// Purchase also replaces a trial with the same launch date: an installed trial and a
        /// purchase catalog entry launched on the same day give true. Any other license type
        /// throws.
        /// </summary>
        internal bool CheckShouldOfferUpdate()
        {
            var determinedProductVersion = this.LatestInstalledProductVersion as IDeterminedProductVersion;
            if (determinedProductVersion != null)
            {
                switch (LicenseType)
                {
                    case LicenseType.Trial:
                        return determinedProductVersion.LaunchDate < this.LaunchDate && determinedProductVersion.LicenseType == LicenseType.Trial;
                    case LicenseType.Free:
                        return determinedProductVersion.LaunchDate < this.LaunchDate;
                    case LicenseType.Purchase:
                        return (determinedProductVersion.LicenseType == LicenseType.Trial && determinedProductVersion.LaunchDate <= this.LaunchDate) || determinedProductVersion.LaunchDate < this.LaunchDate;
                    default:
                        throw new System.InvalidOperationException();
                }
            }

            // A version known only by its installer relation counts for update when it is a
            // previous, parallel-previous, conflicting or identical install; a null or
            // unrecognized installed version gives false.
            var undeterminedProductVersion = this.LatestInstalledProductVersion as IUndeterminedProductVersion;
            return undeterminedProductVersion != null
                   && (undeterminedProductVersion.Relation == RelatedInstallerDetector.InstallerRelation.ParallelPreviousVersion
                       || undeterminedProductVersion.Relation == RelatedInstallerDetector.InstallerRelation.PreviousVersion
                       || undeterminedProductVersion.Relation == RelatedInstallerDetector.InstallerRelation.ConflictingVersion
                       || undeterminedProductVersion.Relation == RelatedInstallerDetector.InstallerRelation.Identical);
        }

        protected virtual bool CheckShouldOfferRepair(ProductVersionBase productVersionBase)
        {
            // True when at least one package's installer is an MSI installer that reports
            // HasRepair.
            return productVersionBase.InstallInfo.InstallPackages.Select(p => p.Installer).Any(i => i is IMsiInstallerInfo && ((IMsiInstallerInfo)i).HasRepair);
        }

        /// <summary>
        /// Overridable; the default asks the detector supplied at construction.
        /// </summary>
        protected virtual IInstalledProductVersion GetLatestInstalledProduct()
        {
            return productVersionDetector.GetLatestInstalledProductVersion();
        }

        /// <summary>
        /// A null array yields an empty dictionary rather than null.
        /// </summary>
        private static Dictionary<string, string> CreateExternalResourcesDictionary(
            ExternalReference[] externalReferences)
        {
            var result = new Dictionary<string, string>();
            if (externalReferences == null)
            {
                return result;
            }

            foreach (var externalReference in externalReferences)
            {
                result.Add(externalReference.Title, externalReference.Url);
            }

            return result;
        }

        private Link GetLink(ExternalReference externalReference)
        {
            if (externalReference == null)
            {
                return null;
            }

            var link = new Link() { Title = externalReference.Title, Url = externalReference.Url };
            return link;
        }
    }
}
