/*
 * Estimates how much disk space a set of install actions needs, and on which drives. Each action
 * is expanded to its packages through the package retriever, and packages shared by several
 * actions are counted once. A package needs its download size, converted from bytes to megabytes,
 * plus its installer's RequiredSpaceEstimate. That estimate goes to the chosen install drive when
 * the installer has an install-location field, and to the default drive otherwise; with
 * includeWinDirEstimate the default drive also gets another copy of the source size.
 * GetDiskCostEstimate puts the download total on the download directory's drive and groups
 * everything by drive root.
 */
using System;
using System.Linq;
using Telerik.CommonInstaller.Application.Actions;
using Telerik.CommonInstaller.Application.DataModel.Fields;
using Telerik.CommonInstaller.Application.Helpers;
using Telerik.CommonInstaller.DataModels.Interfaces;

namespace Telerik.CommonInstaller.Application.Estimation.DiskCost
{
    public class DiskSpaceEstimationHelper : IActionDiskSpaceEstimationHelper, IPackageDiskSpaceEstimationHelper
    {
        private const string WinDirEnvironmentVariable = "windir";
        /// <summary>
        /// Equals 1024 × 1024, so 5242880 bytes divide to 5 megabytes.
        /// </summary>
        private const double BytesPerMByte = 1048576;

        private readonly IPackageRetriever packageRetriever;
        private readonly IFieldRepository fieldRepository;

        public DiskSpaceEstimationHelper(IFieldRepository repository, IPackageRetriever packageRetriever)
        {
            fieldRepository = repository;
            this.packageRetriever = packageRetriever;
        }

        public DiskCostEstimate GetDiskCostEstimate(System.Collections.Generic.IEnumerable<InstallActionBase> productActions, string installDir)
        {
            double downloadSpaceEstimate = this.GetDownloadSpaceEstimate(productActions);
            var installEstimateInfo = this.GetInstallEstimateInfo(productActions, true);
            DiskCostEstimateBuilder builder = new DiskCostEstimateBuilder();
            // The three totals are added under three paths, and the builder merges any that share
            // a drive root, such as download and install directories both on C:.
            builder.AddCost(InstallationHelper.Instance.DownloadDir, downloadSpaceEstimate);
            builder.AddCost(installDir, installEstimateInfo.CustomDriveEstimation);
            // The Windows directory's drive receives the default-drive part of the install
            // estimate.
            builder.AddCost(Environment.GetEnvironmentVariable(WinDirEnvironmentVariable), installEstimateInfo.DefaultDriveEstimation);

            return builder.GetDiskCostEstimate();
        }

        public double GetInstallSpaceEstimate(System.Collections.Generic.IEnumerable<InstallActionBase> productActions, bool includeWinDirEstimate)
        {
            // Distinct drops a package reached through several actions, which relies on the
            // package type's equality.
            return productActions.SelectMany(pa => packageRetriever.GetPackagesForAction(pa)).Distinct()
                .Sum(p => this.GetInstallSpaceEstimate(p, includeWinDirEstimate));
        }

        public double GetInstallSpaceEstimate(IInstallPackage package, bool includeWinDirEstimate)
        {
            return GetInstallEstimateInfo(package, includeWinDirEstimate).TotalEstimation;
        }

        public double GetDownloadSpaceEstimate(System.Collections.Generic.IEnumerable<InstallActionBase> productActions)
        {
            return productActions.SelectMany(pa => packageRetriever.GetPackagesForAction(pa)).Distinct()
                .Sum(p => this.GetDownloadSpaceEstimate(p));
        }

        public double GetDownloadSpaceEstimate(IInstallPackage package)
        {
            return package.SourceInfo.RequiredSpaceInBytes / BytesPerMByte;
        }

        public double GetTotalDiskSpaceEstimate(System.Collections.Generic.IEnumerable<InstallActionBase> productActions)
        {
            double downloadSpaceRequired = this.GetDownloadSpaceEstimate(productActions);
            // With includeWinDirEstimate true, a package's source size counts twice. A package of
            // 10485760 bytes with an installer estimate of 20 gives 10 for download plus 20 + 10
            // for install, 40 in all.
            double installSpaceRequired = this.GetInstallSpaceEstimate(productActions, true);

            return downloadSpaceRequired + installSpaceRequired;
        }

        private InstallationEstimationInfo GetInstallEstimateInfo(System.Collections.Generic.IEnumerable<InstallActionBase> productActions, bool includeWinDirEstimate)
        {
            return this.GetInstallEstimateInfo(productActions.SelectMany(pa => packageRetriever.GetPackagesForAction(pa)).Distinct(), includeWinDirEstimate);
        }

        private InstallationEstimationInfo GetInstallEstimateInfo(System.Collections.Generic.IEnumerable<IInstallPackage> packages, bool includeWinDirEstimate)
        {
            InstallationEstimationInfo estimationInfo = new InstallationEstimationInfo();
            foreach (IInstallPackage p in packages)
            {
                var singlePackageEstimateInfo = this.GetInstallEstimateInfo(p, includeWinDirEstimate);
                estimationInfo.CustomDriveEstimation += singlePackageEstimateInfo.CustomDriveEstimation;
                estimationInfo.DefaultDriveEstimation += singlePackageEstimateInfo.DefaultDriveEstimation;
            }

            return estimationInfo;
        }

        private InstallationEstimationInfo GetInstallEstimateInfo(IInstallPackage package, bool includeWinDirEstimate)
        {
            InstallationEstimationInfo estimationInfo = new InstallationEstimationInfo();

            var installFields = fieldRepository.GetInstallFields(package.Installer);
            // Only an installer exposing an install-location field can go to the chosen directory,
            // so only its estimate is charged to the custom drive.
            if (installFields.Any(f => f is IInstallLocationField))
            {
                estimationInfo.CustomDriveEstimation += package.Installer.RequiredSpaceEstimate;
            }
            else
            {
                estimationInfo.DefaultDriveEstimation += package.Installer.RequiredSpaceEstimate;
            }

            if (includeWinDirEstimate)
            {
                // winsxsSize = sourceDirSize
                estimationInfo.DefaultDriveEstimation += package.SourceInfo.RequiredSpaceInBytes / BytesPerMByte;
            }

            return estimationInfo;
        }

        /// <summary>
        /// Splits an install estimate into default-drive and chosen-drive parts; TotalEstimation
        /// adds the two.
        /// </summary>
        private class InstallationEstimationInfo
        {
            public double DefaultDriveEstimation { get; set; }

            public double CustomDriveEstimation { get; set; }

            public double TotalEstimation
            {
                get { return this.DefaultDriveEstimation + this.CustomDriveEstimation; }
            }
        }
    }
}
