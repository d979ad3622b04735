using System.Collections.Generic;
using System.Linq;
using Telerik.CommonInstaller.Application.DataModel;
using Telerik.CommonInstaller.Application.DataModel.Fields;
using Telerik.CommonInstaller.Application.Helpers;
using Telerik.CommonInstaller.Detection;
using Telerik.CommonInstaller.DataModels;
using Telerik.CommonInstaller.DataModels.Detection;
using Telerik.CommonInstaller.DataModels.Interfaces;

namespace Telerik.CommonInstaller.Application
{
    /// <summary>
    /// Picks the packages for each installer operation from the arbiter fields in the field
    /// repository and the detected installation state. Where prerequisites are included they come
    /// first and are worked out from the already filtered MSI packages.
    /// </summary>
    public class InstallPackageFiltrator : IInstallPackageFiltrator
    {
        private readonly IFieldRepository fieldRepository;
        private readonly IPrerequisitesHelper prerequisitesHelper;
        private readonly IInstallationStateDetector installationStateDetector;

        /// <summary>
        /// Constructs the InstallPackageFiltrator. Filters the install info packages based on check box states.
        /// </summary>
        /// <param name="fieldRepository">The checkbox bag of the product.</param>
        /// <param name="installationStateDetector">The performer of installation state detection.</param>
        public InstallPackageFiltrator(IFieldRepository fieldRepository, IPrerequisitesHelper prerequisitesHelper, IInstallationStateDetector installationStateDetector)
        {
            this.fieldRepository = fieldRepository;
            this.prerequisitesHelper = prerequisitesHelper;
            this.installationStateDetector = installationStateDetector;
        }

        /// <summary>
        /// Gets the InstallInfo of the product filtered by the {ProductName}Install collection check boxes.
        /// </summary>
        /// <returns>An IEnumerable of the install packages that were not filtered out.</returns>
        public IEnumerable<IInstallPackage> GetProductPackagesToBeInstalled(IInstallable product)
        {
            return GetProductPackagesToBeInstalled(product, true);
        }

        /// <summary>
        /// Gets the InstallInfo of the product to be installed based on the "install" check boxes in the IFieldRepository.
        /// </summary>
        /// <param name="includePrerequisites">Bool value which determines whether the prerequisites installation should be included.</param>
        /// <returns>An IEnumerable of the install packages that were not filtered out.</returns>
        public IEnumerable<IInstallPackage> GetProductPackagesToBeInstalled(IInstallable product, bool includePrerequisites)
        {
            var productPackages = new List<IInstallPackage>();

            // Blocked packages are left out here, and only MSI packages are considered.
            var msiPackages = product.InstallInfo.GetNonBlockedPackages().Where(ip => ip.Installer is IMsiInstallerInfo).ToList();
            for (int i = 0; i < msiPackages.Count; i++)
            {
                // Only the concrete MsiInstallerInfo is examined. Any other IMsiInstallerInfo
                // stays in the list without filtering.
                var installer = msiPackages[i].Installer as MsiInstallerInfo;
                if (installer != null)
                {
                    var setupFields = fieldRepository.GetInstallFields(installer);

                    var state = installationStateDetector.GetInstallationState(msiPackages[i].Installer);
                    // Installed packages are always dropped. A package that is not installed stays
                    // unless some arbiter field sets ShouldInstall to false, and with no arbiter
                    // fields at all it stays.
                    if (state != InstallationState.Installed)
                    {
                        var isDeclinedByArbiter = setupFields.Where(f => f is IInstallationArbiter).Any(f => false == ((IInstallationArbiter)f).ShouldInstall);
                        if (!isDeclinedByArbiter)
                        {
                            continue;
                        }
                    }

                    msiPackages.Remove(msiPackages[i]);
                    // Keeps the index on the element that moved into the removed slot.
                    i--;
                }
            }

            // Must run after the loop so prerequisites are worked out only for the packages that
            // remain.
            if (includePrerequisites)
            {
                productPackages.AddRange(prerequisitesHelper.GetMissingNotBlockedPrerequisites(msiPackages));
            }

            // add additional software infos
            productPackages.AddRange(msiPackages
                .Where(i => i.Installer.AdditionalSoftwareInfos != null)
                .SelectMany(i => i.Installer.AdditionalSoftwareInfos)
                .Where(a => a.Selected)
                .Select(a => a.Package)
                .ToArray());

            // Resulting order is prerequisites, then selected additional software, then the MSI
            // packages.
            productPackages.AddRange(msiPackages);
            return productPackages;
        }

        /// <summary>
        /// Gets the InstallInfo of the product to be modified based on the "modify" check boxes in the IFieldRepository.
        /// </summary>
        /// <returns>An IEnumerable of the install packages that were not filtered out.</returns>
        public IEnumerable<IInstallPackage> GetProductPackagesToBeModified(IInstallable product)
        {
            return GetProductPackagesToBeModified(product, true);
        }

        /// <summary>
        /// Gets the InstallInfo of the product to be modified based on the "modify" check boxes in the IFieldRepository.
        /// </summary>
        /// <param name="product">The product to get install packages for.</param>
        /// <param name="includePrerequisites">Boolean determining whether to include prerequisites</param>
        /// <returns>An IEnumerable of the install packages that were not filtered out.</returns>
        public IEnumerable<IInstallPackage> GetProductPackagesToBeModified(IInstallable product, bool includePrerequisites)
        {
            var productPackages = new List<IInstallPackage>();

            // Unlike the install path, blocked packages are included.
            var msiPackages = product.InstallInfo.InstallPackages.Where(ip => ip.Installer is IMsiInstallerInfo).ToList();
            for (int i = 0; i < msiPackages.Count; i++)
            {
                var installer = msiPackages[i].Installer as IMsiInstallerInfo;
                if (installer != null)
                {
                    var setupFields = fieldRepository.GetInstallFields(installer);

                    var state = installationStateDetector.GetInstallationState(msiPackages[i].Installer);
                    // A package is kept when it is uninstalled and no arbiter sets ShouldInstall
                    // to false, or when it is installed and some arbiter sets ShouldModify; one
                    // that any arbiter sets to ShouldRemove is dropped, as it is removed instead.
                    if (state != InstallationState.Uninstalled || !setupFields.Where(f => f is IInstallationArbiter).Any(f => !((IInstallationArbiter)f).ShouldInstall))
                    {
                        if (state != InstallationState.Installed || setupFields.Where(f => f is IInstallationArbiter).Any(f => ((IInstallationArbiter)f).ShouldModify))
                        {
                            if (!setupFields.Where(f => f is IInstallationArbiter).Any(f => ((IInstallationArbiter)f).ShouldRemove))
                            {
                                continue;
                            }
                        }
                    }

                    msiPackages.Remove(msiPackages[i]);
                    i--;
                }
            }

            if (includePrerequisites)
            {
                productPackages.AddRange(prerequisitesHelper.GetMissingNotBlockedPrerequisites(msiPackages));
            }

            productPackages.AddRange(msiPackages);
            return productPackages;
        }

        /// <summary>
        /// Gets the InstallInfo of the product to be repaired based on the "repair" check boxes in the IFieldRepository.
        /// </summary>
        /// <returns>An IEnumerable of the install packages that were not filtered out.</returns>
        public IEnumerable<IInstallPackage> GetProductPackagesToBeRepaired(IInstallable product)
        {
            return GetProductPackagesToBeRepaired(product, true);
        }

        /// <summary>
        /// Gets the InstallInfo of the product to be repaired: the installed packages that support repair.
        /// </summary>
        /// <param name="product">The product to get install packages for.</param>
        /// <param name="includePrerequisites">Boolean determining whether to include prerequisites</param>
        /// <returns>An IEnumerable of the install packages that were not filtered out.</returns>
        public IEnumerable<IInstallPackage> GetProductPackagesToBeRepaired(IInstallable product, bool includePrerequisites)
        {
            var productPackages = new List<IInstallPackage>();

            // No field checks here: every installed MSI package with HasRepair is kept. The state
            // query runs before the type check, so it is made for non-MSI packages too.
            var msiPackages = product.InstallInfo.InstallPackages.Where(p => installationStateDetector.GetInstallationState(p.Installer) == InstallationState.Installed && p.Installer is IMsiInstallerInfo && ((IMsiInstallerInfo)p.Installer).HasRepair).ToArray();

            if (includePrerequisites)
            {
                productPackages.AddRange(prerequisitesHelper.GetMissingNotBlockedPrerequisites(msiPackages));
            }

            productPackages.AddRange(msiPackages);
            return productPackages;
        }

        /// <summary>
        /// Gets the InstallInfo of the product to be removed during modify based on the "remove" check boxes in the IFieldRepository.
        /// </summary>
        /// <returns>An IEnumerable of the install packages that were not filtered out.</returns>
        public IEnumerable<IInstallPackage> GetProductPackagesToBeRemovedDuringModify(IInstallable product)
        {
            // Keeps only the MSI packages, blocked ones included, for which some arbiter field
            // sets ShouldRemove. No prerequisites are added.
            var msiPackages = product.InstallInfo.InstallPackages.Where(ip => ip.Installer is IMsiInstallerInfo).ToList();
            for (int i = 0; i < msiPackages.Count; i++)
            {
                var installer = msiPackages[i].Installer as IMsiInstallerInfo;
                if (installer != null)
                {
                    var setupFields = fieldRepository.GetInstallFields(installer);
                    if (!setupFields.Where(f => f is IInstallationArbiter).Any(f => ((IInstallationArbiter)f).ShouldRemove))
                    {
                        msiPackages.Remove(msiPackages[i]);
                        i--;
                    }
                }
            }

            return msiPackages;
        }
    }
}
