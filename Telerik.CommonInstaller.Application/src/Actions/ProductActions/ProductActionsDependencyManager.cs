/*
 * Works out how a product action relates to the other actions chosen at the same time. It finds
 * which uninstall actions an install-type action triggers, which actions on earlier versions it
 * conflicts with, and which actions on the exact same version match or conflict with it. Versions
 * are related through ProductVersion.GetRelation, and exact identity comes from
 * CheckAreSameVersion. The injected InstallationHelper's KeepPreviousParallelVersions flag decides
 * whether parallel previous versions are also pulled in. The class keeps no state of its own
 * between calls, so the methods can be called in any order.
 */
using System.Collections.Generic;
using System.Linq;
using Telerik.CommonInstaller.Application.DataModel;
using Telerik.CommonInstaller.Application.Helpers;

namespace Telerik.CommonInstaller.Application.Actions.ProductActions
{
    public class ProductActionsDependencyManager
    {
        /// <summary>
        /// Only its KeepPreviousParallelVersions flag is read. When that flag is false, parallel
        /// previous versions are treated like versions to remove or conflict with.
        /// </summary>
        private readonly InstallationHelper installationHelper;

        public ProductActionsDependencyManager(InstallationHelper installationHelper)
        {
            this.installationHelper = installationHelper;
        }

        /// <summary>
        /// Only install, update and trial-to-dev actions trigger removals. The result is the
        /// uninstall actions whose product is a conflicting version of the given product, followed
        /// by those on parallel previous versions if those versions are not kept.
        /// </summary>
        public virtual IEnumerable<ProductUninstallAction> GetTriggeredRemoveActions(ProductInstallActionBase productAction, IEnumerable<ProductInstallActionBase> actions)
        {
           if (!(productAction is ProductInstallAction) && 
               !(productAction is ProductUpdateAction) && 
               !(productAction is ProductTrialToDevUpdateAction))
            {
                // Any other kind of action, such as repair, modify or uninstall-all, triggers
                // nothing.
                return new ProductUninstallAction[] { };
            }

            // The `is` test admits subclasses of ProductUninstallAction. ProductUninstallAllAction
            // derives from ProductInstallActionBase, not from ProductUninstallAction, so it is
            // never picked up here.
            ProductUninstallAction[] uninstallActions = actions.Where(p => p is ProductUninstallAction)
                                                               .Select(a => a as ProductUninstallAction)
                                                               .ToArray();
            var triggeredUninstallActions = uninstallActions.Where(a => productAction.Product.GetRelation(a.Product) == ProductVersionRelation.ConflictingVersion)
                                                            .ToList();

            if (!installationHelper.KeepPreviousParallelVersions)
            {
                triggeredUninstallActions.AddRange(uninstallActions.Where(a => productAction.Product.GetRelation(a.Product) == ProductVersionRelation.ParallelPreviousVersion)
                                                                    .ToList());
            }

            return triggeredUninstallActions;
        }

        /// <summary>
        /// Returns the actions of the listed kinds that target a previous version of an
        /// install-type action's product. When parallel versions are not kept, it also adds modify
        /// and repair actions on parallel previous versions.
        /// </summary>
        public virtual IEnumerable<ProductInstallActionBase> GetPreviousVersionsConflictingActions(ProductInstallActionBase productAction, IEnumerable<ProductInstallActionBase> actions)
        {
            if (!(productAction is ProductInstallAction) && 
                !(productAction is ProductUpdateAction) && 
                !(productAction is ProductTrialToDevUpdateAction))
            {
                return new ProductUninstallAction[] { };
            }

            // Uninstall-all actions are not among these kinds, so they are never reported as
            // conflicting.
            ProductInstallActionBase[] installActions = actions.Where(p => p is ProductInstallAction || 
                                                                           p is ProductUpdateAction || 
                                                                           p is ProductTrialToDevUpdateAction ||
                                                                           p is ProductModifyAction || 
                                                                           p is ProductRepairAction ||
                                                                           p is ProductUninstallAction)
                                                               .ToArray();
            var triggeredInstallActions = installActions.Where(a => productAction.Product.GetRelation(a.Product) == ProductVersionRelation.PreviousVersion)
                                                        .ToList();

            if (!installationHelper.KeepPreviousParallelVersions)
            {
                // Only modify and repair are checked for parallel previous versions. A parallel
                // install, update or uninstall is left alone.
                ProductInstallActionBase[] modifyRepairActions = actions.Where(p => p is ProductModifyAction || 
                                                                                          p is ProductRepairAction)
                                                                        .ToArray();

                triggeredInstallActions.AddRange(modifyRepairActions.Where(a => productAction.Product.GetRelation(a.Product) == ProductVersionRelation.ParallelPreviousVersion)
                                                                    .ToList());
            }

            return triggeredInstallActions;
        }

        /// <summary>
        /// Conflicts are actions on exactly the same version that GetMatchingActions does not
        /// accept. For example, with an install of X, a list holding an install of X and a repair
        /// of X gives the repair as the conflict. Except also drops repeated elements, comparing
        /// them with default equality.
        /// </summary>
        public virtual IEnumerable<ProductInstallActionBase> GetSameVersionConflictingActions(ProductInstallActionBase productAction, IEnumerable<ProductInstallActionBase> actions)
        {
            var matchingVersionActions = actions.Where(a => this.CheckAreSameVersion(a.Product, productAction.Product)).ToArray();
            var matchingActions = GetMatchingActions(productAction, actions);
            var conflictingActions = matchingVersionActions.Except(matchingActions).ToArray();
            return conflictingActions;
        }

        /// <summary>
        /// Matching depends on the kind of action. Uninstall-all matches every plain uninstall
        /// action. Install, update and trial-to-dev match any of those three kinds on the same
        /// version. Any other kind matches only actions of its exact runtime type on the same
        /// version.
        /// </summary>
        public virtual IEnumerable<ProductInstallActionBase> GetMatchingActions(ProductInstallActionBase productAction, IEnumerable<ProductInstallActionBase> actions)
        {
            var matchingActions = new List<ProductInstallActionBase>();

            if (productAction is ProductUninstallAllAction)
            {
                // There is no version check here, and exact type comparison leaves out subclasses
                // of ProductUninstallAction.
                matchingActions.AddRange(actions.Where(a => a.GetType() == typeof(ProductUninstallAction)).ToArray());
            }
            else if (productAction is ProductUpdateAction || 
                     productAction is ProductInstallAction || 
                     productAction is ProductTrialToDevUpdateAction)
            {
                matchingActions.AddRange(actions.Where(a => this.CheckAreSameVersion(a.Product, productAction.Product) && (a is ProductInstallAction || a is ProductTrialToDevUpdateAction || a is ProductUpdateAction)).ToArray());
            }
            else
            {
                matchingActions.AddRange(actions.Where(a => this.CheckAreSameVersion(a.Product, productAction.Product) && a.GetType() == productAction.GetType()).ToArray());
            }

            return matchingActions;
        }

        /// <summary>
        /// Two versions count as the same only when code, license type, launch date and version are
        /// all equal. A trial build and a purchased build of one release therefore differ.
        /// </summary>
        private bool CheckAreSameVersion(ProductVersion first, ProductVersion second)
        {
            return first.Code == second.Code && 
                   first.LicenseType == second.LicenseType && 
                   first.LaunchDate == second.LaunchDate &&
                   first.Version == second.Version;
        }
    }
}
