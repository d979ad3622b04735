/*
 * View model for one version of a product in the control panel. It exposes the version's data, its
 * blocking issues and the actions offered for it. The constructor builds a ProductVersionDetector
 * from the version's install info and computes the blocking issues at once; RefreshState refreshes
 * the version and computes them again. A version is blocked by its own issues or by a newer
 * installed version. The actions are produced lazily on each read of Actions and depend on the
 * license and the installation state.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Telerik.CommonInstaller.Application.Actions.ProductActions;
using Telerik.CommonInstaller.Application.DataModel.ProductVersionDetection;
using Telerik.CommonInstaller.Application.Helpers;
using Telerik.CommonInstaller.Application.Helpers.RelatedInstallerDetector;

namespace Telerik.CommonInstaller.Application.DataModel
{
    public class ControlPanelSubItemModel
    {
        public ControlPanelSubItemModel(ProductVersion productVersion, InstalledProductDetector installedProductVersionsDetector, RelatedInstallationsDetector relatedInstallerDetector)
        {
            this.ProductVersion = productVersion;
            this.installedProductVersionsDetector = installedProductVersionsDetector;
            // ProductVersion must already be assigned, since its InstallInfo is read here.
            this.productVersionDetector = new ProductVersionDetector(this.ProductVersion.InstallInfo, this.installedProductVersionsDetector, relatedInstallerDetector);
            this.SetBlockingIssues();
        }

        public string Name
        {
            get { return this.ProductVersion.Name; }
        }

        public virtual LicenseType LicenseType
        {
            get { return this.ProductVersion.LicenseType; }
        }

        public virtual bool HasInstallationBlockingIssues { get; private set; }

        public virtual System.DateTime LaunchDate
        {
            get { return this.ProductVersion.LaunchDate; }
        }

        public string Version
        {
            get { return this.ProductVersion.Version; }
        }

        public ProductInstallationState ProductInstallationState
        {
            get { return this.ProductVersion.ProductInstallationState; }
        }

        public string BlockingIssuesShortDescription
        {
            get { return this.ProductVersion.BlockingIssuesShortDescription; }
        }

        public IEnumerable<string> BlockingIssues { get; private set; }

        /// <summary>
        /// Each read returns a new deferred sequence, so the installed versions are queried again
        /// when it is enumerated.
        /// </summary>
        public virtual IEnumerable<ProductInstallActionBase> Actions
        {
            get { return this.GetActions(); }
        }

        public virtual ProductVersion ProductVersion { get; set; }

        public virtual void RefreshState()
        {
            // The version is refreshed first, so the recomputed blocking issues reflect its new
            // state.
            this.ProductVersion.RefreshState();
            this.SetBlockingIssues();
        }

        private IEnumerable<ProductInstallActionBase> GetActions()
        {
            // The trial-to-purchase update takes priority: when it applies, neither install nor
            // the modify, repair and uninstall actions are offered.
            if (this.CheckShouldOfferTrialToDevUpdate())
            {
                yield return new ProductTrialToDevUpdateAction(this.ProductVersion);
            }
            else if (this.ProductInstallationState == ProductInstallationState.NotInstalled)
            {
                yield return new ProductInstallAction(this.ProductVersion);
            }
            else
            {
                // For an installed version, modify is offered only when there are visible features
                // and repair only when the version allows it, while uninstall is always offered.
                if (this.ProductVersion.CheckHasVisibleFeatures(this.ProductVersion))
                {
                    yield return new ProductModifyAction(this.ProductVersion);
                }

                if (this.ProductVersion.ShouldOfferRepair)
                {
                    yield return new ProductRepairAction(this.ProductVersion);
                }

                yield return new ProductUninstallAction(this.ProductVersion);
            }
        }

        private bool CheckShouldOfferTrialToDevUpdate()
        {
            // Only a Purchase-license version can be offered the update.
            if (this.LicenseType != LicenseType.Purchase)
            {
                return false;
            }

            IEnumerable<ProductVersion> installedVersions = this.installedProductVersionsDetector.GetInstalledVersions();

            // For example, a Purchase version 1.0 with a Trial 1.0 installed returns true, whereas
            // a Trial 2.0 installed returns false, because the version strings must match exactly.
            var trialVersionOfThisProduct =
                installedVersions.FirstOrDefault(
                    v => v.Version == this.Version && v.LicenseType == LicenseType.Trial);
            return trialVersionOfThisProduct != null;
        }

        private bool CheckNewerVersionInstalled()
        {
            // For products that allow parallel versions, any installed version whose GetRelation
            // against this one returns PreviousVersion counts as newer.
            if (this.ProductVersion.CanInstallParallelVersions)
            {
                var installedVersions = this.installedProductVersionsDetector.GetInstalledVersions();
                return installedVersions.Any(v => v.GetRelation(this.ProductVersion) == ProductVersionRelation.PreviousVersion);
            }

            var latestVersion = this.productVersionDetector
                                    .GetLatestInstalledProductVersion();
            // A determined latest version is compared directly with this version.
            if (latestVersion is IDeterminedProductVersion && latestVersion is ProductVersion)
            {
                return this.ProductVersion.GetRelation(latestVersion as ProductVersion) ==
                       ProductVersionRelation.NewerVersion;
            }

            // An undetermined latest version counts only when its reported installer relation is
            // NewerVersion; any other result gives false.
            return latestVersion is IUndeterminedProductVersion &&
                   (latestVersion as IUndeterminedProductVersion).Relation ==
                   InstallerRelation.NewerVersion;
        }

        private void SetBlockingIssues()
        {
            var newerVersionInstalled = this.CheckNewerVersionInstalled();
            // Either source alone is enough to block installation.
            this.HasInstallationBlockingIssues = this.ProductVersion.HasInstallationBlockingIssues ||
                                                 newerVersionInstalled;

            // The version's own issues come first, and the newer-version reason is appended last.
            var blockingIssues = new List<string>();
            if (this.ProductVersion.HasInstallationBlockingIssues)
            {
                blockingIssues.AddRange(this.ProductVersion.GetInstallationBlockingIssues());
            }

            if (newerVersionInstalled)
            {
                blockingIssues.Add(this.GetNewerVersionBlockingReason());
            }

            this.BlockingIssues = blockingIssues;
        }

        private string GetNewerVersionBlockingReason()
        {
            // The wording depends on whether parallel versions are allowed, matching the two
            // checks in CheckNewerVersionInstalled.
            if (!this.ProductVersion.CanInstallParallelVersions)
            {
                return "Newer version installed.";
            }

            return "Newer version from the same major release installed.";
        }

        private readonly InstalledProductDetector installedProductVersionsDetector;

        private readonly ProductVersionDetector productVersionDetector;
    }
}
