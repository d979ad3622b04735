/*
 * Turns a request to install, modify, repair or uninstall a product into an ordered list of
 * operation start infos and queues it on the one OperationManager owned by the process-wide
 * Instance. Each public entry point asks the package filtrator or the installation state detector
 * which packages apply. For each package it then builds a chain: uninstalls of conflicting or
 * identical MSI installations, a download, the install or repair step, and feedback or
 * post-install actions. For website download sources, DownloadsConfiguration decides per product
 * code between a byte-range download with the new measured helper and a measured download over a
 * mirror list. Several steps read or set the shared AuthenticationService client id, and release
 * lookups throw when website data does not match the package.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Telerik.CommonInstaller.Application.Actions;
using Telerik.CommonInstaller.Application.Actions.PostInstallActions;
using Telerik.CommonInstaller.Application.DataModel;
using Telerik.CommonInstaller.Application.DataModel.Fields;
using Telerik.CommonInstaller.Application.Exceptions;
using Telerik.CommonInstaller.Application.Helpers;
using Telerik.CommonInstaller.Application.Helpers.RelatedInstallerDetector;
using Telerik.CommonInstaller.Application.Helpers.OperationMetadata;
using Telerik.CommonInstaller.Application.Services;
using Telerik.CommonInstaller.DataAccess;
using Telerik.CommonInstaller.DataModels;
using Telerik.CommonInstaller.DataModels.Detection;
using Telerik.CommonInstaller.DataModels.Interfaces;
using Telerik.CommonInstaller.DataModels.PostInstallerActions;
using Telerik.CommonInstaller.Detection;
using Telerik.CommonInstaller.Operations;
using Telerik.CommonInstaller.Operations.Download;
using Telerik.CommonInstaller.Operations.Helpers;
using Telerik.CommonInstaller.Operations.Installation.Exe;
using Telerik.CommonInstaller.Operations.Installation.Msi;
using Telerik.CommonInstaller.Operations.MeasuredOperations;
using Telerik.OperationFramework;
using Telerik.OperationFramework.Interfaces;
using Telerik.OperationFramework.Operation;
using Telerik.WebSite.DataContracts;
using LicenseType = Telerik.CommonInstaller.DataModels.LicenseType;

namespace Telerik.CommonInstaller.Application
{
    /// <summary>
    /// Singleton: the static constructor creates the only instance, and the private constructor
    /// blocks any other.
    /// </summary>
    public class ProductInstaller
    {
        #region Constants

        /// <summary>
        /// Titles for the operations built below, where {0} takes the installer name; for example,
        /// an installer named Foo gives "Installing Foo", or "Changing Foo" for an MSI modify.
        /// </summary>
        private const string InstallFormatString = "Installing {0}";
        private const string RepairFormatString = "Repairing {0}";
        private const string UninstallFormatString = "Uninstalling {0}";
        private const string ModifyFormatString = "Changing {0}";
        private const string RegisterDownloadFormatString = "Download registration: FileId={0}";
        /// <summary>
        /// Message of the ServiceDataInconsistentException thrown by GetReleaseInfo, filled with
        /// the product code, license type and version in that order.
        /// </summary>
        private const string WebSiteInconsistencyFormatString = "Website release of {0} - {1} - {2} inconsistent with ProductsInstallersInfo.xml";
        private const string SendingFeedbackFormatString = "Sending feedback about {0}";

        #endregion // Constants

        #region Singleton

        public static readonly ProductInstaller Instance;

        #endregion //Singleton

        #region Members

        /// <summary>
        /// Receives every sequence this class queues, so all work requested through the singleton
        /// goes through the same manager.
        /// </summary>
        private readonly OperationManager operationManager;

        /// <summary>
        /// Assigned only through the UpgradeHelper property, on first access.
        /// </summary>
        private RelatedInstallationsDetector upgradeHelper;
        /// <summary>
        /// Created in the constructor and also handed to the package filtrator, so state checks
        /// made here and state checks made during filtering use the same detector.
        /// </summary>
        private InstallationStateDetector installationStateDetector;
        /// <summary>
        /// Assigned only through the PackageFiltrator property, on first access.
        /// </summary>
        private IInstallPackageFiltrator packageFiltrator;

        #endregion // Members

        #region Constructors

        static ProductInstaller()
        {
            // Runs once, before the type is first used, so every caller shares this instance and
            // the constructor's side effects happen once.
            Instance = new ProductInstaller();
        }

        private ProductInstaller()
        {
            this.operationManager = new OperationManager();
            this.installationStateDetector = new InstallationStateDetector();
            this.DialogHandler = new DialogHandler();
            // Assigns a static log on DownloadOperationStartInfo, so the setting applies to every
            // download start info in the process, not only the ones built here.
            DownloadOperationStartInfo.DownloadLog = new MeasuredDownloadLog();
        }

        #endregion // Constructors

        #region Properties

        /// <summary>
        /// Supplies the callbacks handed to download and installer operations: retry decisions for
        /// downloads and installer dialog requests.
        /// </summary>
        public DialogHandler DialogHandler { get; private set; }

        /// <summary>
        /// Created on first access and then reused for every related-installation lookup.
        /// </summary>
        private RelatedInstallationsDetector UpgradeHelper
        {
            get
            {
                if (this.upgradeHelper == null)
                {
                    this.upgradeHelper = new RelatedInstallationsDetector();
                }

                return this.upgradeHelper;
            }
        }

        /// <summary>
        /// Built on first access from the field repository, a new prerequisites helper and the
        /// detector created in the constructor.
        /// </summary>
        private IInstallPackageFiltrator PackageFiltrator
        {
            get
            {
                if (this.packageFiltrator == null)
                {
                    this.packageFiltrator = new InstallPackageFiltrator(FieldRepository.Instance, new PrerequisitesHelper(), this.installationStateDetector);
                }

                return this.packageFiltrator;
            }
        }

        #endregion // Properties

        #region Methods

        /// <summary>
        /// Builds the install chain for the filtered packages and queues it as one sequence.
        /// AddRange enumerates the lazy iterators at once, so service calls, client id lookups and
        /// release mismatch exceptions happen during this call, not when the sequence runs. An
        /// empty result, for example when the filtrator returns no packages, throws
        /// ArgumentException.
        /// </summary>
        public IOperationSequenceCookie InstallProduct(IInstallable product)
        {
            var productOperations = new List<OperationStartInfoBase>();
            productOperations.AddRange(this.GetProductInstallOperations(product));

            var installOperations = new OperationInfoDependencies(productOperations);
            if (installOperations.Count == 0)
            {
                var errorMessage = this.GetMissingOperationsErrorMessage(product, @"Missing install operations");
                throw new ArgumentException(errorMessage);
            }

            return this.operationManager.QueueSequence(installOperations);
        }

        /// <summary>
        /// Uninstalls of packages dropped by the modify are placed ahead of downloads and installs
        /// of added packages. Unlike the other entry points, an empty list returns null instead of
        /// throwing, so callers must handle a null cookie.
        /// </summary>
        public IOperationSequenceCookie ModifyProduct(IInstallable product)
        {
            var modifyOperations = new List<OperationStartInfoBase>();
            modifyOperations.AddRange(this.GetProductRemoveWhenModifyOperations(product));
            modifyOperations.AddRange(this.GetProductModifyOperations(product));
            if (!modifyOperations.Any())
            {
                return null;
            }

            var productModifyOperationList = new OperationInfoDependencies(modifyOperations);
            return this.operationManager.QueueSequence(productModifyOperationList);
        }

        /// <summary>
        /// Only packages with a website download source produce repair steps. A product whose
        /// repairable packages all come from URIs or files therefore ends with an empty list and an
        /// ArgumentException.
        /// </summary>
        public IOperationSequenceCookie RepairProduct(IInstallable product)
        {
            var productOperations = new List<OperationStartInfoBase>();
            productOperations.AddRange(this.GetProductRepairOperations(product));

            var repairOperations = new OperationInfoDependencies(productOperations);
            if (repairOperations.Count == 0)
            {
                var errorMessage = this.GetMissingOperationsErrorMessage(product, @"Missing repair operations");
                throw new ArgumentException(errorMessage);
            }

            return this.operationManager.QueueSequence(repairOperations);
        }

        /// <summary>
        /// Queues an uninstall for each package the detector does not report as
        /// NotInstalledComponent. If none is installed, the empty list throws ArgumentException.
        /// </summary>
        public IOperationSequenceCookie UninstallProduct(IInstallable product)
        {
            var productOperations = new List<OperationStartInfoBase>();
            productOperations.AddRange(this.GetProductUninstallOperations(product));

            var uninstallOperations = new OperationInfoDependencies(productOperations);
            if (uninstallOperations.Count == 0)
            {
                var errorMessage = this.GetMissingOperationsErrorMessage(product, @"Missing uninstall operations");
                throw new ArgumentException(errorMessage);
            }

            return this.operationManager.QueueSequence(uninstallOperations);
        }

        /// <summary>
        /// Uninstalls every related installation found for each package's installer, whatever its
        /// relation, instead of only the product's own packages.
        /// </summary>
        public IOperationSequenceCookie UninstallAllProductVersions(IInstallable product)
        {
            var productOperations = new List<OperationStartInfoBase>();
            productOperations.AddRange(this.GetProductUninstallAllVersionsOperations(product));

            var uninstallOperations = new OperationInfoDependencies(productOperations);
            if (uninstallOperations.Count == 0)
            {
                var errorMessage = this.GetMissingOperationsErrorMessage(product, @"Missing uninstall all operations");
                throw new ArgumentException(errorMessage);
            }

            return this.operationManager.QueueSequence(uninstallOperations);
        }

        #endregion // Methods

        #region Helper Methods

        /// <summary>
        /// Builds the text of the ArgumentException thrown by the public methods. Example: pattern
        /// "Missing install operations", packages named A and B, and a ProductVersion at 2.1 give
        /// "Missing install operations A, B 2.1". For any other IInstallable the version part is
        /// empty, which leaves a trailing space.
        /// </summary>
        private string GetMissingOperationsErrorMessage(IInstallable product, string errorPattern)
        {
            var productName = string.Join(", ", product.InstallInfo.InstallPackages.Select(p => p.Installer.Name).ToArray());

            var productVersion = product as ProductVersion;
            var productVersionString = productVersion != null ? productVersion.Version.ToString() : string.Empty;

            var errorMessage = string.Format(@"{0} {1} {2}", errorPattern, productName, productVersionString);
            return errorMessage;
        }

        /// <summary>
        /// Get install operations for product and a collection of related installations that need to be
        /// uninstalled before installing this product.
        /// </summary>
        /// <param name="product">The product to be installed.</param>
        /// <returns>Install and uninstall operation infos</returns>
        private IList<OperationStartInfoBase> GetProductInstallOperations(IInstallable product)
        {
            var operations = new List<OperationStartInfoBase>();

            // Per package, operations are added in this order: uninstalls of conflicting or
            // identical related MSI installations, then download and install, then post-install
            // actions.
            IEnumerable<IInstallPackage> packagesToBeInstalled = this.PackageFiltrator.GetProductPackagesToBeInstalled(product);

            foreach (IInstallPackage package in packagesToBeInstalled)
            {
                operations.AddRange(this.GetProductUpgradeOperations(package.Installer));

                // Website sources get a measured download and install. URI sources get a plain
                // download, install and feedback step. Any other download kind adds no download or
                // install but still gets its post-install actions.
                if (package.SourceInfo is DownloadSourceInfo)
                {
                    var downloadSource = (DownloadSourceInfo)package.SourceInfo;

                    if (downloadSource.Kind is TelerikWebsiteDownloadSourceKind)
                    {
                        operations.AddRange(GetInstallOperationsForTelerikProduct(package.Installer, downloadSource));
                    }
                    else if (downloadSource.Kind is UriDownloadSourceKind)
                    {
                        operations.AddRange(GetInstallOperationsForNonTelerikProduct(package.Installer, downloadSource));
                    }
                }
                else if (package.SourceInfo is FileSourceInfo)
                {
                    var fileSourceInfo = (FileSourceInfo)package.SourceInfo;
                    operations.AddRange(GetCommandLineExecutionInstallationOperations(package.Installer, fileSourceInfo));
                }

                //Add PostInstall Actions.
                var postInstallOperations = this.GetPostInstallOperations(package.Installer);
                // Each action becomes its own operation through CreatePostInstallOperation, with
                // IgnoreErrors set.
                foreach (var postInstallAction in postInstallOperations)
                {
                    var postInstallActionOperation = this.CreatePostInstallOperation(postInstallAction);
                    operations.Add(postInstallActionOperation);
                }
            }

            return operations;
        }

        /// <summary>
        /// Get modify operations for product.
        /// </summary>
        /// <param name="product">The product to be modify.</param>
        /// <returns>OperationStartInfo</returns>
        private IList<OperationStartInfoBase> GetProductModifyOperations(IInstallable product)
        {
            var operations = new List<OperationStartInfoBase>();

            // Unlike install, modify adds no related-installation uninstalls and no post-install
            // actions, and it skips file-source packages.
            IEnumerable<IInstallPackage> packagesToBeModified = this.PackageFiltrator.GetProductPackagesToBeModified(product);

            foreach (IInstallPackage package in packagesToBeModified)
            {
                if (package.SourceInfo is DownloadSourceInfo)
                {
                    var downloadSource = (DownloadSourceInfo)package.SourceInfo;

                    if (downloadSource.Kind is TelerikWebsiteDownloadSourceKind)
                    {
                        // isModify makes the MSI title read "Changing ..." and passes false as the
                        // measured helper's fresh-install flag.
                        operations.AddRange(GetInstallOperationsForTelerikProduct(package.Installer, downloadSource, isModify: true));
                    }
                    else if (downloadSource.Kind is UriDownloadSourceKind)
                    {
                        // The URI path takes no modify flag, so its step is titled and built as a
                        // normal install.
                        operations.AddRange(GetInstallOperationsForNonTelerikProduct(package.Installer, downloadSource));
                    }
                }
            }

            return operations;
        }

        /// <summary>
        /// Get operation for uninstalling existing packages that should be removed when modifying.
        /// </summary>
        /// <param name="product">The product to be modify.</param>
        /// <returns>OperationStartInfoBase</returns>
        private IList<OperationStartInfoBase> GetProductRemoveWhenModifyOperations(IInstallable product)
        {
            var operations = new List<OperationStartInfoBase>();

            IEnumerable<IInstallPackage> packagesToBeRemoved = this.PackageFiltrator.GetProductPackagesToBeRemovedDuringModify(product);

            foreach (IInstallPackage package in packagesToBeRemoved)
            {
                // Packages that are already absent are skipped, so no uninstall is queued for
                // them.
                var installationState = this.installationStateDetector.GetInstallationState(package.Installer);
                if (installationState != InstallationState.NotInstalledComponent)
                {
                    // Passes true as the tracking flag no matter where the package came from.
                    operations.Add(CreateUninstallOperation(package.Installer, true));
                }
            }

            return operations;
        }

        private IList<OperationStartInfoBase> GetProductRepairOperations(IInstallable product)
        {
            var operations = new List<OperationStartInfoBase>();

            IEnumerable<IInstallPackage> packagesToBeRepaired = this.PackageFiltrator.GetProductPackagesToBeRepaired(product);

            foreach (IInstallPackage package in packagesToBeRepaired)
            {
                if (package.SourceInfo is DownloadSourceInfo)
                {
                    var downloadSource = (DownloadSourceInfo)package.SourceInfo;

                    if (downloadSource.Kind is TelerikWebsiteDownloadSourceKind)
                    {
                        operations.AddRange(GetRepairOperations(package.Installer, downloadSource));
                    }
                }
            }

            return operations;
        }

        /// <summary>
        /// Lazy iterator. For an MSI installer it yields one uninstall per related installation
        /// whose relation is ConflictingVersion or Identical. Non-MSI installers yield nothing.
        /// Both flags are reassigned for every item, so each decision depends only on the current
        /// installation.
        /// </summary>
        private IEnumerable<OperationStartInfoBase> GetProductUpgradeOperations(IInstallerInfo installer)
        {
            var msiInstaller = installer as IMsiInstallerInfo;

            if (msiInstaller != null)
            {
                var relatedInstallations = this.UpgradeHelper.GetRelatedInstallations(msiInstaller);
                var isConflictingVersion = false;
                var isIdenticalVersion = false;

                foreach (var relatedInstallation in relatedInstallations)
                {
                    isConflictingVersion = relatedInstallation.Relation == InstallerRelation.ConflictingVersion;
                    isIdenticalVersion = relatedInstallation.Relation == InstallerRelation.Identical;

                    if (isConflictingVersion || isIdenticalVersion)
                    {
                        yield return this.CreateUninstallOperation(relatedInstallation.Installer, true);
                    }
                }
            }
        }

        private IList<OperationStartInfoBase> GetProductUninstallOperations(IInstallable product)
        {
            // The client id is attempted here and on website installs, but not in the repair or
            // modify-removal paths.
            this.TrySetClientId();

            var operations = new List<OperationStartInfoBase>();

            foreach (IInstallPackage package in product.InstallInfo.InstallPackages)
            {
                var installationState = this.installationStateDetector.GetInstallationState(package.Installer);
                if (installationState != InstallationState.NotInstalledComponent)
                {
                    operations.Add(CreateUninstallOperation(package.Installer, true));
                }
            }

            return operations;
        }

        private IEnumerable<OperationStartInfoBase> GetProductUninstallAllVersionsOperations(IInstallable product)
        {
            // Each package adds uninstalls for every installation related to its installer;
            // overlaps between packages are not filtered here.
            foreach (var installPackage in product.InstallInfo.InstallPackages)
            {
                var msiInstaller = installPackage.Installer as IMsiInstallerInfo;
                IList<RelatedInstaller> relatedInstallations = this.UpgradeHelper.GetRelatedInstallations(msiInstaller);

                var relatedProducts = relatedInstallations.Select(i => i);
                foreach (var installer in relatedProducts)
                {
                    yield return this.CreateUninstallOperation(installer.Installer, true);
                }
            }
        }

        /// <summary>
        /// Lazy iterator that yields a download and then the measured install for one website
        /// package. TrySetClientId and the service lookups run only when the caller enumerates it.
        /// </summary>
        private IEnumerable<OperationStartInfoBase> GetInstallOperationsForTelerikProduct(IInstallerInfo installerInfo, DownloadSourceInfo downloadInfo, bool isModify = false)
        {
            this.TrySetClientId();

            var downloadSource = (TelerikWebsiteDownloadSourceKind)downloadInfo.Kind;
            // Both branches save to the shared download directory under the target file name, and
            // the install step runs from that same path.
            var downloadFilePath = Path.Combine(InstallationHelper.Instance.DownloadDir, downloadInfo.TargetFileName);

            // The product code picks the path. The new path resolves a file location and uses a
            // byte-range download with MeasuredInstallationHelperNew. The older path fetches
            // release info and downloads from a mirror list with MeasuredInstallationHelper.
            if (DownloadsConfiguration.ShouldUseNewDownloads(downloadSource.ProductCode))
            {
                var fileLocation = ProductVersionServiceWrapper.Instance.GetFileLocation(downloadSource.File);
                // The unsecure location is passed as a delegate, so that service call happens only
                // if the mirror invokes it.
                var downloadOperation = this.CreateByteRangeDownloadOperation(
                    installerInfo.Name,
                    new CDNMirrorInfo(fileLocation, () => ProductVersionServiceWrapper.Instance.GetUnsecureFileLocation(downloadSource.File)),
                    downloadFilePath,
                    downloadInfo.RequiredSpaceInBytes,
                    downloadSource.File);

                yield return downloadOperation;

                var operation = this.CreateMeasuredInstallOperationNew(downloadSource, installerInfo, downloadFilePath, isModify, isTelerikProduct: true);
                yield return operation;
            }
            else
            {
                // Mirror order: the optional mirror, added only when the service wrapper reports
                // access to it, comes first; the CDN mirror built from the second lookup comes
                // last.
                var mirrors = new List<IDownloadMirrorInfo>();
                if (ProductVersionServiceWrapper.Instance.CanAccessAmazon)
                {
                    var releaseInfo = GetReleaseInfo(downloadSource, true);
                    var amazonInfo = new AmazonMirrorInfo(releaseInfo);
                    mirrors.Add(amazonInfo);
                }

                // When the optional mirror is added, GetReleaseInfo runs twice. Each call sets
                // CurrentUserId, so the id from this second lookup is the one left in place. This
                // info also feeds the measured install.
                var info = GetReleaseInfo(downloadSource, false);

                var cdnInfo = new RackspaceMirrorInfo(info);
                mirrors.Add(cdnInfo);

                var downloadOperation = this.CreateMeasuredDownloadOperation(installerInfo.Name, mirrors, downloadFilePath, downloadInfo.RequiredSpaceInBytes, downloadSource.ProductFileId, isTelerikProduct: true);

                yield return downloadOperation;

                // isModify only changes the MSI title and the measured helper's fresh-install
                // flag; the steps are otherwise the same as an install.
                var operation = this.CreateMeasuredInstallOperation(installerInfo, downloadFilePath, downloadSource.ProductFileId, downloadSource.LicenseType, info, isModify, isTelerikProduct: true);

                yield return operation;
            }
        }

        /// <summary>
        /// Same shape as the website install path but ends with a repair step. It does not call
        /// TrySetClientId and takes no modify flag.
        /// </summary>
        private IEnumerable<OperationStartInfoBase> GetRepairOperations(IInstallerInfo installerInfo, DownloadSourceInfo downloadInfo)
        {
            var downloadSource = (TelerikWebsiteDownloadSourceKind)downloadInfo.Kind;
            var downloadFilePath = Path.Combine(InstallationHelper.Instance.DownloadDir, downloadInfo.TargetFileName);

            if (DownloadsConfiguration.ShouldUseNewDownloads(downloadSource.ProductCode))
            {
                var fileLocation = ProductVersionServiceWrapper.Instance.GetFileLocation(downloadSource.File);
                var downloadOperation = this.CreateByteRangeDownloadOperation(
                    installerInfo.Name,
                    new CDNMirrorInfo(fileLocation, () => ProductVersionServiceWrapper.Instance.GetUnsecureFileLocation(downloadSource.File)),
                    downloadFilePath,
                    downloadInfo.RequiredSpaceInBytes,
                    downloadSource.File);

                yield return downloadOperation;

                var operation = this.CreateMeasuredRepairOperationNew(downloadSource, installerInfo, downloadFilePath, isTelerikProduct: true);
                yield return operation;
            }
            else
            {
                var mirrors = new List<IDownloadMirrorInfo>();
                if (ProductVersionServiceWrapper.Instance.CanAccessAmazon)
                {
                    var releaseInfo = GetReleaseInfo(downloadSource, true);
                    var amazonInfo = new AmazonMirrorInfo(releaseInfo);
                    mirrors.Add(amazonInfo);
                }

                var info = GetReleaseInfo(downloadSource, false);

                var cdnInfo = new RackspaceMirrorInfo(info);
                mirrors.Add(cdnInfo);

                var downloadOperation = this.CreateMeasuredDownloadOperation(installerInfo.Name, mirrors, downloadFilePath, downloadInfo.RequiredSpaceInBytes, downloadSource.ProductFileId, isTelerikProduct: true);

                yield return downloadOperation;

                var operation = this.CreateMeasuredRepairOperation(installerInfo, downloadFilePath, downloadSource.ProductFileId, downloadSource.LicenseType, info, isTelerikProduct: true);

                yield return operation;
            }
        }

        /// <summary>
        /// Plain download from a single URI mirror, then an unmeasured install and a feedback step,
        /// with the tracking flag false on both the download and the install.
        /// </summary>
        private IEnumerable<OperationStartInfoBase> GetInstallOperationsForNonTelerikProduct(IInstallerInfo installerInfo, DownloadSourceInfo downloadInfo)
        {
            var downloadSource = (UriDownloadSourceKind)downloadInfo.Kind;
            var fileName = downloadInfo.TargetFileName;
            var fullFileName = Path.Combine(InstallationHelper.Instance.DownloadDir, fileName);

            var mirrors = new List<IDownloadMirrorInfo>();
            mirrors.Add(new DownloadMirrorInfo(downloadSource.Uri));

            var downloadOperation = this.CreateDownloadOperation(installerInfo.Name, mirrors, fullFileName, downloadInfo.RequiredSpaceInBytes, isTelerikProduct: false);
            yield return downloadOperation;

            var operation = this.CreateInstallOperation(installerInfo, fullFileName, false, isTelerikProduct: false);
            yield return operation;

            // Feedback for external products (or download URLs).
            var feedbackOperation = this.CreateSuccessfulInstallFeedbackOperation(installerInfo);
            yield return feedbackOperation;
        }

        /// <summary>
        /// Runs the installer straight from FilePath without copying it to the download directory,
        /// then adds the same feedback step used for URI downloads.
        /// </summary>
        private IEnumerable<OperationStartInfoBase> GetCommandLineExecutionInstallationOperations(IInstallerInfo installerInfo, FileSourceInfo fileSourceInfo)
        {
            var filePath = fileSourceInfo.FilePath;
            var operation = this.CreateInstallOperation(installerInfo, filePath, false, isTelerikProduct: false);
            yield return operation;

            //// Feedback for external products (or download URLs).
            var feedbackOperation = this.CreateSuccessfulInstallFeedbackOperation(installerInfo);
            yield return feedbackOperation;
        }

        /// <summary>
        /// Returns an empty list when PostInstallActions is null. The loop casts every entry to
        /// StartProcessActionInfo, so an entry of another type throws InvalidCastException while
        /// the operations are being built.
        /// </summary>
        private IList<IPostInstallAction> GetPostInstallOperations(IInstallerInfo installerInfo)
        {
            var postInstallActions = new List<IPostInstallAction>();

            if (installerInfo.PostInstallActions != null)
            {
                foreach (StartProcessActionInfo actionInfo in installerInfo.PostInstallActions)
                {
                    var postInstallAction = PostInstallActionFactory.CreatePostInstallAction(actionInfo, installerInfo);
                    postInstallActions.Add(postInstallAction);
                }
            }

            return postInstallActions;
        }

        #endregion

        #region Operation Creators

        /// <summary>
        /// The three tag setters differ only in operation type. Each tag copies the start info's
        /// current OperationTitle, so the title must already be set when the tag is created.
        /// </summary>
        private void SetDownloadOperationTag(OperationStartInfoBase startInfo, bool isTelerikProduct)
        {
            var tag = new TrackableOperationTag(TrackableOperationType.Download, isTelerikProduct, startInfo.OperationTitle);
            startInfo.Tag = tag;
        }

        private void SetInstallationOperationTag(OperationStartInfoBase startInfo, bool isTelerikProduct)
        {
            var tag = new TrackableOperationTag(TrackableOperationType.Installation, isTelerikProduct, startInfo.OperationTitle);
            startInfo.Tag = tag;
        }

        private void SetUninstallationOperationTag(OperationStartInfoBase startInfo, bool isTelerikProduct)
        {
            var tag = new TrackableOperationTag(TrackableOperationType.Uninstallation, isTelerikProduct, startInfo.OperationTitle);
            startInfo.Tag = tag;
        }

        /// <summary>
        /// Returns an empty string when there are no fields, so callers can skip the joining space.
        /// Otherwise it collects each field's arguments in order and combines them with
        /// SpaceSeparatedConcat.
        /// </summary>
        private static string GetAdditionalArguments(IList<IField> fieldBindings)
        {
            if (fieldBindings.Count == 0)
            {
                return string.Empty;
            }

            var arguments = new List<string>();
            foreach (var field in fieldBindings)
            {
                arguments.Add(field.GetArguments());
            }
            return arguments.SpaceSeparatedConcat();
        }

        /// <summary>
        /// Asks the service for the version's download infos, using the current credential and the
        /// converted license type, and keeps those whose ProductFileId matches. If none match, it
        /// throws ServiceDataInconsistentException.
        /// </summary>
        private static InstallerDownloadInfo GetReleaseInfo(TelerikWebsiteDownloadSourceKind downloadSource, bool canAccessAmazon)
        {
            var releases = ProductVersionServiceWrapper.Instance.GetInstallerDownloadInfosForProductVersion(
                downloadSource.Version, downloadSource.ProductCode,
                AuthenticationService.Instance.CurrentUserCredential,
                downloadSource.LicenseType.ToConfiguration(), canAccessAmazon);

            // The Where is deferred, so Count() and First() each enumerate it.
            var matchingRelease = releases.Where(r => r.ProductFileId == downloadSource.ProductFileId);

            if (matchingRelease.Count() == 0)
            {
                throw new ServiceDataInconsistentException(
                    string.Format(WebSiteInconsistencyFormatString, downloadSource.ProductCode,
                                             downloadSource.LicenseType, downloadSource.Version));
            }

            // The first match wins. As a side effect, its ClientId becomes AuthenticationService's
            // CurrentUserId.
            var mirror = matchingRelease.First();
            AuthenticationService.Instance.CurrentUserId = mirror.ClientId;
            return mirror;
        }

        /// <summary>
        /// Plain download for non-website sources. It is retried through the connection-problem
        /// callback and carries no file id.
        /// </summary>
        private DownloadOperationStartInfo CreateDownloadOperation(string operationTitle, IList<IDownloadMirrorInfo> mirrors, string downloadFilePath, long fileSize, bool isTelerikProduct)
        {
            var op = new DownloadOperationStartInfo(operationTitle, mirrors, downloadFilePath, fileSize, DialogHandler.CheckShouldRetryDownloadOnConnectionProblem);
            this.SetDownloadOperationTag(op, isTelerikProduct);

            return op;
        }

        /// <summary>
        /// Same as CreateDownloadOperation, but measured and carrying the website file id.
        /// </summary>
        private MeasuredDownloadOperationStartInfo CreateMeasuredDownloadOperation(string operationTitle, IList<IDownloadMirrorInfo> mirrors, string downloadFilePath, long fileSize, int fileId, bool isTelerikProduct)
        {
            var op = new MeasuredDownloadOperationStartInfo(operationTitle, mirrors, downloadFilePath, fileSize, DialogHandler.CheckShouldRetryDownloadOnConnectionProblem, fileId);
            this.SetDownloadOperationTag(op, isTelerikProduct);
            return op;
        }

        /// <summary>
        /// Always tagged with the tracking flag true, and retried through the hash-mismatch
        /// callback instead of the connection-problem one.
        /// </summary>
        private ByteRangeDownloadOperationStartInfo CreateByteRangeDownloadOperation(string operationTitle, ICdnMirrorInfo mirrorInfo, string downloadFilePath, long fileSize, DownloadOptionFile file)
        {
            var info = new ByteRangeDownloadOperationStartInfo(operationTitle, mirrorInfo, downloadFilePath, fileSize, file, DialogHandler.CheckShouldRetryDownloadOnHashMismatch);
            this.SetDownloadOperationTag(info, true);

            return info;
        }

        /// <summary>
        /// Builds the base installer step according to installer type. MSI and EXE are the only
        /// accepted kinds; anything else throws ArgumentException. Field bindings from
        /// FieldRepository are appended to the installer's own arguments.
        /// </summary>
        private OperationStartInfoBase CreateInstallOperation(IInstallerInfo installer, string filePath, bool isModify, bool isTelerikProduct)
        {
            var fieldBindings = FieldRepository.Instance.GetInstallFields(installer).ToList();
            var additionalArguments = GetAdditionalArguments(fieldBindings);

            if (installer is IMsiInstallerInfo)
            {
                var msiInstallerInfo = installer as IMsiInstallerInfo;
                // Example: Arguments "/qn" with additional "A=1" gives "/qn A=1". With no fields
                // the arguments pass through unchanged, with no trailing space.
                var msiArguments = string.IsNullOrEmpty(additionalArguments)
                                ? msiInstallerInfo.Arguments
                                : msiInstallerInfo.Arguments + " " + additionalArguments;

                // isModify only affects MSI titles; EXE steps below are always titled "Installing
                // ...".
                var name = isModify ? string.Format(ModifyFormatString, installer.Name) : string.Format(InstallFormatString, installer.Name);
                var op = new MsiInstallationOperationStartInfo(name, filePath, msiArguments, DialogHandler.OnInstallerDialogRequest);
                this.SetInstallationOperationTag(op, isTelerikProduct);

                return op;
            }

            if (installer is IExeInstallerInfo)
            {
                var exeInstallInfo = installer as IExeInstallerInfo;
                var cmd = string.IsNullOrEmpty(additionalArguments)
                        ? exeInstallInfo.CommandLineArguments
                        : exeInstallInfo.CommandLineArguments + " " + additionalArguments;

                var name = string.Format(InstallFormatString, installer.Name);
                // EXE steps also take the installer's log file locations and the negation of
                // IsWindowsInstallerBased.
                var op = new ExeInstallationOperationStartInfo(name, filePath, cmd, exeInstallInfo.LogFileLocations, !exeInstallInfo.IsWindowsInstallerBased, DialogHandler.OnInstallerDialogRequest);
                this.SetInstallationOperationTag(op, isTelerikProduct);

                return op;
            }

            throw new ArgumentException("Unexpected OperationInfo type.", "installer");
        }

        /// <summary>
        /// Repair exists only for MSI installers. It reuses the installer's Arguments without field
        /// bindings and throws ArgumentException for any other kind.
        /// </summary>
        private OperationStartInfoBase CreateRepairOperation(IInstallerInfo installer, string filePath, bool isTelerikProduct)
        {
            if (installer is IMsiInstallerInfo)
            {
                var msiInstallerInfo = installer as IMsiInstallerInfo;

                var name = string.Format(RepairFormatString, installer.Name);
                var op = new MsiRepairInstallationOperationStartInfo(name, filePath, msiInstallerInfo.Arguments, DialogHandler.OnInstallerDialogRequest);
                this.SetInstallationOperationTag(op, isTelerikProduct);

                return op;
            }

            throw new ArgumentException("Unexpected OperationInfo type.", "installer");
        }

        /// <summary>
        /// Uninstall targets the installed MSI by ProductCode rather than a file path, so it needs
        /// no download. Non-MSI installers throw ArgumentException.
        /// </summary>
        private OperationStartInfoBase CreateUninstallOperation(IInstallerInfo installer, bool isTelerikProduct)
        {
            if (installer is IMsiInstallerInfo)
            {
                var msiInstallerInfo = installer as IMsiInstallerInfo;

                var name = string.Format(UninstallFormatString, msiInstallerInfo.Name);
                var op = new MsiUninstallationOperationStartInfo(name, msiInstallerInfo.ProductCode, msiInstallerInfo.Arguments, DialogHandler.OnInstallerDialogRequest);
                this.SetUninstallationOperationTag(op, isTelerikProduct);

                return op;
            }

            throw new ArgumentException("Unexpected OperationInfo type.", "installer");
        }

        /// <summary>
        /// Wraps an MSI install in a measured step that uses the older release info. For an EXE
        /// installer, the base step is built first and then rejected with ArgumentException. The
        /// helper's last argument is true for a fresh install and false for a modify.
        /// </summary>
        private OperationStartInfoBase CreateMeasuredInstallOperation(IInstallerInfo installer, string filePath, int fileId, LicenseType licenseType, InstallerDownloadInfo downloadInfo, bool isModify, bool isTelerikProduct)
        {
            var currentOperationInfo = this.CreateInstallOperation(installer, filePath, isModify, isTelerikProduct);

            var msiInfo = currentOperationInfo as MsiInstallationOperationStartInfo;

            if (msiInfo != null)
            {
                // The license type is converted to the application-layer type and then to the
                // website type that the helper takes.
                var webLicenseType = licenseType.GetApplicationLayerLicenseType().ToWebsiteLicenseType();
                var userCredentials = AuthenticationService.Instance.CurrentUserCredential;
                var measuredInstallation =
                    new MeasuredInstallationHelper(fileId, downloadInfo, webLicenseType, userCredentials, filePath, !isModify);

                var operation = new MeasuredMsiInstallationOperationStartInfo(msiInfo, measuredInstallation);

                return operation;
            }

            throw new ArgumentException("Unexpected OperationInfo type.", "installer");
        }

        /// <summary>
        /// Same wrapping for repair. The helper's last argument is always false, and non-MSI steps
        /// throw ArgumentException.
        /// </summary>
        private OperationStartInfoBase CreateMeasuredRepairOperation(IInstallerInfo installerInfo, string filePath, int fileId, LicenseType licenseType, InstallerDownloadInfo downloadInfo, bool isTelerikProduct)
        {
            var currentOperationInfo = this.CreateRepairOperation(installerInfo, filePath, isTelerikProduct);

            var msiInfo = currentOperationInfo as MsiRepairInstallationOperationStartInfo;

            if (msiInfo != null)
            {
                var webLicenseType = licenseType.GetApplicationLayerLicenseType().ToWebsiteLicenseType();
                var userCredentials = AuthenticationService.Instance.CurrentUserCredential;
                var measuredInstallation =
                    new MeasuredInstallationHelper(fileId, downloadInfo, webLicenseType, userCredentials, filePath, false);

                var operation = new MeasuredMsiRepairInstallationOperationStartInfo(msiInfo, measuredInstallation);

                return operation;
            }

            throw new ArgumentException("Unexpected OperationInfo type.", "installer");
        }

        /// <summary>
        /// Counterpart on the new download path. It needs only the download source, and the helper
        /// again receives true for a fresh install and false for a modify.
        /// </summary>
        private OperationStartInfoBase CreateMeasuredInstallOperationNew(TelerikWebsiteDownloadSourceKind downloadSource, IInstallerInfo installer, string filePath, bool isModify, bool isTelerikProduct)
        {
            var currentOperationInfo = this.CreateInstallOperation(installer, filePath, isModify, isTelerikProduct);

            var msiInfo = currentOperationInfo as MsiInstallationOperationStartInfo;

            if (msiInfo != null)
            {
                var measuredInstallation = new MeasuredInstallationHelperNew(downloadSource, !isModify);
                var operation = new MeasuredMsiInstallationOperationStartInfo(msiInfo, measuredInstallation);

                return operation;
            }
            
            throw new ArgumentException("Unexpected OperationInfo type.", "installer");
        }

        /// <summary>
        /// Repair counterpart on the new download path. The helper's flag is always false.
        /// </summary>
        private OperationStartInfoBase CreateMeasuredRepairOperationNew(TelerikWebsiteDownloadSourceKind downloadSource, IInstallerInfo installerInfo, string filePath, bool isTelerikProduct)
        {
            var currentOperationInfo = this.CreateRepairOperation(installerInfo, filePath, isTelerikProduct);

            var msiInfo = currentOperationInfo as MsiRepairInstallationOperationStartInfo;

            if (msiInfo != null)
            {
                var measuredInstallation = new MeasuredInstallationHelperNew(downloadSource, false);
                var operation = new MeasuredMsiRepairInstallationOperationStartInfo(msiInfo, measuredInstallation);

                return operation;
            }

            throw new ArgumentException("Unexpected OperationInfo type.", "installer");
        }

        private OperationStartInfoBase CreateSuccessfulInstallFeedbackOperation(IInstallerInfo installerInfo)
        {
            // The report is sent inside the action when the operation runs, not when it is built,
            // and the result of the async call is not awaited.
            var action = new Action(() =>
                {
                    var feedbackData = new Dictionary<string, object>
                        {
                            { @"Product", installerInfo.Name }
                        };

                    ProductVersionServiceWrapper.Instance.ReportMetricsAsync(
                        @"ThirdPartyProductInstalled", feedbackData);
                });
            // The identifier is the hash of the installer name, so two installers with the same
            // name get the same identifier.
            var identifier = installerInfo.Name.GetHashCode();
            var op = new ActionOperationStartInfo(string.Format(SendingFeedbackFormatString, installerInfo.Name), action, identifier) { IgnoreErrors = true };
            return op;
        }

        private OperationStartInfoBase CreatePostInstallOperation(IPostInstallAction postInstallAction)
        {
            var action = new Action(() =>
            {
                postInstallAction.Execute();
            });
            // The identifier is the action instance's hash code. Both this step and the feedback
            // step set IgnoreErrors.
            var identifier = postInstallAction.GetHashCode();

            return new ActionOperationStartInfo(postInstallAction.Title, action, identifier) { IgnoreErrors = true };
        }

        #endregion

        #region Supporting Methods

        /// <summary>
        /// Tries to set the client id when it is not set yet.
        /// Failures are ignored, as this is not a functionality that should prevent installation or uninstallation.
        /// </summary>
        private void TrySetClientId()
        {
            // Treats both a missing id and zero as unset: an id of 0 triggers the service lookup
            // just as null does, while any nonzero id skips it.
            if (AuthenticationService.Instance.CurrentUserId.HasValue == false || AuthenticationService.Instance.CurrentUserId == 0)
            {
                try
                {
                    // Ensure client id is set.
                    var credential = AuthenticationService.Instance.CurrentUserCredential;
                    var version = ApplicationVersionHelper.ApplicationVersion.ToString();
                    var controlPanelLatestReleaseInfo = ProductVersionServiceWrapper.Instance.GetControlPanelLatestRelease(credential, version);

                    AuthenticationService.Instance.CurrentUserId = controlPanelLatestReleaseInfo.ClientId;
                }
                catch
                {
                }
            }
        }

        #endregion
    }
}
