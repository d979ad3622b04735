/*
 * Builds the installer's product models by joining the product list of the session's installer
 * collection with version records and release records fetched through the version service wrapper.
 * The web-installer path keeps at most one version per product. The control-panel path combines
 * public and purchased releases, keeps each licensed version that finds a stable matching release,
 * and appends beta releases. For every product, DownloadsConfiguration (initialized from the
 * session items before any lookup) decides whether the release-based builder or the version-based
 * builder is used. Missing, mismatched or malformed data is sent as a metric through
 * ReportMetricsAsync, and the item is skipped or given a default rather than raising an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.CommonInstaller.Application.DataModel;
using Telerik.CommonInstaller.Application.Helpers;
using Telerik.CommonInstaller.DataAccess;
using Telerik.CommonInstaller.DataModels;
using Telerik.CommonInstaller.DataModels.Interfaces;
using Telerik.WebSite.DataContracts;
using Telerik.WebSite.DataContracts.InstallerCollection;
using Telerik.StandaloneUtils;
using InstallerInfo = Telerik.WebSite.DataContracts.InstallerInfo;
using LicenseType = Telerik.CommonInstaller.Application.DataModel.LicenseType;

namespace Telerik.CommonInstaller.Application.Services
{
    public class ProductService
    {
        /// <summary>
        /// Metric type names passed as the first argument of ReportMetricsAsync; several report
        /// methods can share one type and differ only in their "Reason" entry.
        /// </summary>
        public const string RememberCredentialsMetricType = "RememberCredentials";
        public const string MissingReleaseMetricType = "MissingRelease";
        public const string InvalidReleaseMetricType = "InvalidRelease";
        public const string InvalidInstallerConfigurationMetricType = "InvalidInstallerConfiguration";
        public const string MissingInstallerInfosMetricType = "MissingInstallerInfos";
        public const string InvalidPackagePolicyMetricType = "InvalidPackagePolicy";

        /// <summary>
        /// Reasons for MissingRelease metrics: no version record with the product's code, no
        /// release with the product's code, or both present but failing
        /// CheckProductVersionMatchesRelease.
        /// </summary>
        private const string MissingVersionReason = "MissingLatestReleaseInOldSystem";
        private const string MissingReleaseReason = "MissingLatestReleaseInNewSystem";
        private const string MissingMatchingReleaseReason = "MissingMatchingRelease";

        /// <summary>
        /// Key looked up in Product.AdditionalInfo; its value must parse as a PackagePolicy member
        /// name for GetPackagePolicy to use it.
        /// </summary>
        private const string PackagePolicyKey = "PackagePolicy";

        /// <summary>
        /// Used when a product has no policy entry or an unparsable one, and always for the control
        /// panel product.
        /// </summary>
        private static readonly PackagePolicy DefaultPackagePolicy = PackagePolicy.Latest;

        /// <summary>
        /// Created lazily by Instance and then reused for every later access.
        /// </summary>
        private static ProductService instance;

        private readonly ProductVersionServiceWrapper productVersionServiceWrapper;
        private readonly ConfigurationInfoService productInfoService;
        private readonly SessionService sessionService;
        private readonly AuthenticationService authenticationService;

        /// <summary>
        /// Every dependency is passed in here; Instance supplies each service's own shared
        /// instance.
        /// </summary>
        public ProductService(ProductVersionServiceWrapper productVersionServiceWrapper, ConfigurationInfoService productInfoService, SessionService sessionService, AuthenticationService authenticationService)
        {
            this.productVersionServiceWrapper = productVersionServiceWrapper;
            this.productInfoService = productInfoService;
            this.sessionService = sessionService;
            this.authenticationService = authenticationService;
        }

        public static ProductService Instance
        {
            get
            {
                // The first access builds the service from the other services' Instance
                // properties; every later access returns that same object.
                if (instance == null)
                {
                    instance = new ProductService(ProductVersionServiceWrapper.Instance, ConfigurationInfoService.Instance, SessionService.Instance, AuthenticationService.Instance);
                }

                return instance;
            }
        }

        /// <summary>
        /// Builds the control panel ProductVersion from only the first public release for its
        /// product code. It returns null when no release comes back or when that first release
        /// fails CheckReleaseIntegrity, which also reports the failure; later releases in the array
        /// are never tried.
        /// </summary>
        public ProductVersion GetControlPanel()
        {
            // Fixed id used both as the ProductVersion id and, through
            // CreateProductInstallInfoNew, as DownloadOptionFile.ProductId for every file.
            const int controlPanelId = 972;
            const string controlPanelProductCode = "CP";
            const string controlPanelName = "Telerik Control Panel";
            const string controlPanelProductGroup = "UTILITIES";

            Release[] publicReleases = this.productVersionServiceWrapper.GetPublicDownloads(new[] { controlPanelProductCode });
            if (publicReleases.Length == 0 || !this.CheckReleaseIntegrity(publicReleases[0]))
            {
                return null;
            }

            Release release = publicReleases[0];
            // No version data is set, so the fields read later (ProductVerion and InstallerInfos)
            // keep whatever defaults the type gives them; if InstallerInfos is null,
            // GetProductFileId returns 0 for every file without reporting.
            var productVersion = new ProductVersionWithLicense { };
            ProductInstallInfo productInstallInfo = this.CreateProductInstallInfoNew(controlPanelId, release, productVersion);

            const string controlPanelProductShortDescription = "Manage all of your Telerik products directly from your desktop";
            var productControlInfo = new Dictionary<string, string> { { "ShortDescription", controlPanelProductShortDescription }, { "ProductGroup", controlPanelProductGroup } };
            ProductDetails productDetails = new ProductDetails(controlPanelProductCode, controlPanelName, productControlInfo);

            // Not preselected, typed as Component, and titled, staged, dated and license-typed
            // entirely from the release; the package policy is always the default here.
            ProductVersion controlPanelProduct = new ProductVersion(controlPanelId, productDetails, false, ProductType.Component, release.ReleaseId, release.Version.Title, DataConverters.ToDevelopmentStage(release.DevelopmentStage), release.ReleaseDate, DataModelLicenceTypeExtensions.GetApplicationLayerLicenseType(release.DownloadType.ToString()), productInstallInfo, DefaultPackagePolicy);
            
            // Each builder in this class calls EnsureInitialized before handing a ProductVersion
            // out.
            controlPanelProduct.EnsureInitialized();
            return controlPanelProduct;
        }

        /// <summary>
        /// Only the version records come from the named collection; the product list, name and
        /// additional info come from the session's installer collection, and releases are limited
        /// to public downloads. A missing activation template is reported, but the collection is
        /// still created with that empty or null template.
        /// </summary>
        public ProductCollection GetProductCollection(string productCollectionId)
        {
            InstallerCollectionProxy collection = this.productVersionServiceWrapper.GetInstallerCollection(productCollectionId);
            IEnumerable<ProductVersionWithLicense> versions = collection.Products.Select(p => p.ProductVersionWithLicense);

            DownloadsInstallerInfo sessionInstallerCollection = this.sessionService.SessionInstallerCollection;
            // Must run before GetProductVersionsForWebInstaller, whose ShouldUseNewDownloads calls
            // depend on this initialization.
            DownloadsConfiguration.Initialize(sessionInstallerCollection.Items);
            // A single public-download request covers the codes of every product in the session
            // collection.
            string[] productCodes = sessionInstallerCollection.Items.Select(p => p.ProductCode).ToArray();
            Release[] releases = this.productVersionServiceWrapper.GetPublicDownloads(productCodes);
            IList<ProductWithVersions> productsWithVersions = this.GetProductVersionsForWebInstaller(sessionInstallerCollection.Items, versions, releases);
            
            // FirstOrDefault yields null for an empty template list, so IsNullOrEmpty catches both
            // the absent and the blank case.
            string activationEmailTemplate = sessionInstallerCollection.ActivationEmailTemplates.FirstOrDefault();
            if (string.IsNullOrEmpty(activationEmailTemplate))
            {
                this.ReportInvalidInstallerConfiguration(productCollectionId);
            }

            return ProductCollection.Create(sessionInstallerCollection.Name, activationEmailTemplate, sessionInstallerCollection.AdditionalInfo, productsWithVersions);
        }

        /// <summary>
        /// Uses the versions licensed to the current user's credential instead of a named
        /// collection. It looks releases up among both public and purchased downloads, combined by
        /// ReleaseMerger.Merge, and leaves the activation template empty.
        /// </summary>
        public ProductCollection GetControlPanelProductCollection()
        {
            ProductVersionWithLicense[] versions = this.productVersionServiceWrapper.GetLicensedProductVersions(authenticationService.CurrentUserCredential);
            
            DownloadsInstallerInfo share = this.sessionService.SessionInstallerCollection;
            DownloadsConfiguration.Initialize(share.Items);
            string[] productCodes = share.Items.Select(p => p.ProductCode).ToArray();
            Release[] publicReleases = this.productVersionServiceWrapper.GetPublicDownloads(productCodes);
            Release[] purchasedReleases = this.productVersionServiceWrapper.GetPurchasedDownloads(productCodes);
            // The combined sequence is searched both for stable releases that match licensed
            // versions and for beta releases.
            IEnumerable<Release> releases = ReleaseMerger.Merge(publicReleases, purchasedReleases);
            
            IList<ProductWithVersions> productsWithVersions = this.GetProductVersionsForControlPanel(share.Items, versions, releases);
            
            return ProductCollection.Create(share.Name, string.Empty, share.AdditionalInfo, productsWithVersions);
        }

        /// <summary>
        /// For each product, it takes the first version and the first release whose product codes
        /// equal the product's code, ignoring case. The three consistency checks report
        /// independently, so a product lacking both a version and a release produces two
        /// MissingRelease metrics.
        /// </summary>
        private IList<ProductWithVersions> GetProductVersionsForWebInstaller(IEnumerable<Product> products, IEnumerable<ProductVersionWithLicense> versions, IEnumerable<Release> releases)
        {
            List<ProductWithVersions> productVersions = new List<ProductWithVersions>();

            foreach (var product in products)
            {
                ProductVersionWithLicense version = versions.FirstOrDefault(p => string.Equals(p.ProductCode, product.ProductCode, StringComparison.InvariantCultureIgnoreCase));
                Release release = releases.FirstOrDefault(r => string.Equals(r.ProductCode, product.ProductCode, StringComparison.InvariantCultureIgnoreCase));

                ProductVersion productVersion = null;

                if (version == null)
                {
                    this.ReportMissingRelease(product, MissingVersionReason);
                }

                if (release == null)
                {
                    this.ReportMissingRelease(product, MissingReleaseReason);
                }

                // A mismatch is only reported here; whether the product is still built depends on
                // the branch below.
                if (version != null && release != null && !this.CheckProductVersionMatchesRelease(version, release))
                {
                    this.ReportMissingRelease(product, version, MissingMatchingReleaseReason);
                }

                // The release-based path needs a version, a matching release and a release that
                // passes the integrity check. The version-based path needs only a version; a null
                // release there leads to an empty release id and Stable stage.
                if (DownloadsConfiguration.ShouldUseNewDownloads(product.ProductCode))
                {
                    if (version != null && release != null && this.CheckProductVersionMatchesRelease(version, release) && this.CheckReleaseIntegrity(release))
                    {
                        productVersion = this.CreateProductVersionNew(product, version, release);
                    }
                }
                else
                {
                    if (version != null)
                    {
                        productVersion = this.CreateProductVersion(product, version, release);
                    }
                }
                
                // Products for which nothing was built are left out of the result, and each kept
                // entry holds exactly one version.
                if (productVersion != null)
                {
                    var productDetails = new ProductDetails(product.ProductCode, product.Name, product.AdditionalInfo);
                    var productWithVersions = new ProductWithVersions(product.ProductCode, product.Name, productDetails, new List<ProductVersion> { productVersion });
                    productVersions.Add(productWithVersions);
                }
            }

            return productVersions;
        }

        /// <summary>
        /// Unlike the web-installer path, every licensed version with the product's code is
        /// processed, not just the first one. Each is paired with the first stable release that
        /// matches it. Beta releases are then appended, and a product is left out only when this
        /// produces no versions at all.
        /// </summary>
        private IList<ProductWithVersions> GetProductVersionsForControlPanel(IEnumerable<Product> products, IEnumerable<ProductVersionWithLicense> versions, IEnumerable<Release> releases)
        {
            List<ProductWithVersions> productVersions = new List<ProductWithVersions>();

            foreach (var product in products)
            {
                var productVersionList = new List<ProductVersion>();

                IEnumerable<ProductVersionWithLicense> allUserVersions = versions.Where(v => string.Equals(v.ProductCode, product.ProductCode, StringComparison.InvariantCultureIgnoreCase));
                foreach (var version in allUserVersions)
                {
                    Release release;
                    string stableDevelopmentStage = DevelopmentStage.Stable.ToString();
                    // The stage comparison here uses ==, so it is ordinal and case-sensitive,
                    // whereas the beta filter in GetProductBetaVersions ignores case.
                    release = releases.FirstOrDefault(r => this.CheckProductVersionMatchesRelease(version, r) && r.DevelopmentStage == stableDevelopmentStage);
                    
                    if (release == null)
                    {
                        this.ReportMissingRelease(product, version, MissingMatchingReleaseReason);
                    }

                    // The version-based branch adds a version even when no matching release was
                    // found; the release-based branch adds one only for a release that passes
                    // CheckReleaseIntegrity.
                    if (DownloadsConfiguration.ShouldUseNewDownloads(product.ProductCode))
                    {
                        if (release != null && this.CheckReleaseIntegrity(release))
                        {
                            ProductVersion productVersion = this.CreateProductVersionNew(product, version, release);
                            productVersionList.Add(productVersion);
                        }
                    }
                    else
                    {
                        ProductVersion productVersion = this.CreateProductVersion(product, version, release);
                        productVersionList.Add(productVersion);
                    }
                }

                // Betas are appended for every product, whether or not the user holds any licensed
                // version and whichever download path the product uses.
                var betaVersions = this.GetProductBetaVersions(product, releases);
                productVersionList.AddRange(betaVersions);

                if (productVersionList.Any())
                {
                    var productDetails = new ProductDetails(product.ProductCode, product.Name, product.AdditionalInfo);
                    var productWithVersions = new ProductWithVersions(product.ProductCode, product.Name, productDetails, productVersionList);

                    productVersions.Add(productWithVersions);
                }
            }

            return productVersions;
        }

        /// <summary>
        /// Turns each release of the product whose stage equals "Beta" (ignoring case) into its own
        /// ProductVersion. These releases do not go through CheckReleaseIntegrity.
        /// </summary>
        private IList<ProductVersion> GetProductBetaVersions(Product product, IEnumerable<Release> releases)
        {
            IEnumerable<Release> allProductReleases = releases.Where(r => string.Equals(r.ProductCode, product.ProductCode, StringComparison.InvariantCultureIgnoreCase));
            string betaDevelopmentStage = DevelopmentStage.Beta.ToString();
            IEnumerable<Release> betaReleases = allProductReleases.Where(r => string.Equals(r.DevelopmentStage, betaDevelopmentStage, StringComparison.InvariantCultureIgnoreCase));

            var betaVersions = new List<ProductVersion>();
            // One empty version object is shared by every beta, so file ids and version text come
            // from its defaults rather than from a licensed version.
            var dummyBetaVersion = new ProductVersionWithLicense() { };

            foreach (var release in betaReleases)
            {
                var betaVersion = this.CreateProductVersionNew(product, dummyBetaVersion, release);
                betaVersions.Add(betaVersion);
            }

            return betaVersions;
        }

        /// <summary>
        /// The release supplies the id, title, stage, date, license type (from DownloadType) and
        /// install files. The product supplies the id, details, selection flag, type and package
        /// policy. The version is read only inside CreateProductInstallInfoNew.
        /// </summary>
        private ProductVersion CreateProductVersionNew(Product product, ProductVersionWithLicense version, Release release)
        {
            ProductType type = DataConverters.ToProductType(product.Type);
            DevelopmentStage developmentStage = DataConverters.ToDevelopmentStage(release.DevelopmentStage);
            LicenseType licenceType = DataModelLicenceTypeExtensions.GetApplicationLayerLicenseType(release.DownloadType.ToString());
            ProductInstallInfo productInstallInfo = this.CreateProductInstallInfoNew(product.ProductId, release, version);
            var productDetails = new ProductDetails(product.ProductCode, product.Name, product.AdditionalInfo);
            PackagePolicy packagePolicy = this.GetPackagePolicy(product);

            ProductVersion productVersion = new ProductVersion(
                product.ProductId,
                productDetails,
                product.Selected,
                type,
                release.ReleaseId,
                release.Version.Title,
                developmentStage,
                release.ReleaseDate,
                licenceType,
                productInstallInfo,
                packagePolicy);

            productVersion.EnsureInitialized();
            
            return productVersion;
        }

        /// <summary>
        /// The version supplies the title text, the date (SubscriptionDate), the license type and
        /// the installer packages. The optional release contributes only its id and development
        /// stage.
        /// </summary>
        private ProductVersion CreateProductVersion(Product product, ProductVersionWithLicense version, Release release)
        {
            // In the old system there won't be releases of type "Beta"
            var releaseId = Guid.Empty;
            // These defaults stand when release is null: an empty Guid and a Stable stage.
            var developmentStage = DevelopmentStage.Stable;
            if (release != null)
            {
                releaseId = release.ReleaseId;
                developmentStage = DataConverters.ToDevelopmentStage(release.DevelopmentStage);
            }

            ProductType type = DataConverters.ToProductType(product.Type);
            LicenseType licencePurchaseType = DataModelLicenceTypeExtensions.GetApplicationLayerLicenseType(version.LicenseType);
            ProductInstallInfo productInstallInfo = this.CreateProductInstallInfo(version);

            var productDetails = new ProductDetails(product.ProductCode, product.Name, product.AdditionalInfo);
            PackagePolicy packagePolicy = this.GetPackagePolicy(product);

            ProductVersion productVersion = new ProductVersion(
                product.ProductId,
                productDetails,
                product.Selected,
                type,
                releaseId,
                version.ProductVerion,
                developmentStage,
                version.SubscriptionDate,
                licencePurchaseType,
                productInstallInfo,
                packagePolicy);

            productVersion.EnsureInitialized();

            return productVersion;
        }

        /// <summary>
        /// Returns DefaultPackagePolicy unless AdditionalInfo holds the policy key. In that case
        /// the value must parse through Enum.Parse, which is case-sensitive in this overload, so
        /// "Latest" parses while "latest" throws.
        /// </summary>
        private PackagePolicy GetPackagePolicy(Product product)
        {
            PackagePolicy packagePolicy = DefaultPackagePolicy;
            if (product.AdditionalInfo.ContainsKey(PackagePolicyKey))
            {
                try
                {
                    packagePolicy = (PackagePolicy)Enum.Parse(typeof(PackagePolicy), product.AdditionalInfo[PackagePolicyKey]);
                }
                catch //not handled here
                {
                    // Any parse failure, such as a null, empty or unknown value, is reported, and
                    // the default assigned above is kept.
                    ReportInvalidPackagePolicy(product);
                }
            }

            return packagePolicy;
        }

        /// <summary>
        /// Turns spaces in the version text into dots and collapses doubled dots, then requires the
        /// same product code and title (ignoring case) and equal license types. For example, "5 1
        /// 20" becomes "5.1..20" and then "5.1.20". Replace makes a single pass, so three spaces in
        /// a row still leave "..".
        /// </summary>
        private bool CheckProductVersionMatchesRelease(ProductVersionWithLicense productVersion, Release release)
        {
            string productVersionsTitle = productVersion.ProductVerion.Replace(" ", ".");
            productVersionsTitle = productVersionsTitle.Replace("..", ".");

            LicenseType releaseType = DataModelLicenceTypeExtensions.GetApplicationLayerLicenseType(release.DownloadType.ToString());
            LicenseType versionType = DataModelLicenceTypeExtensions.GetApplicationLayerLicenseType(productVersion.LicenseType);
            
            return string.Equals(productVersion.ProductCode, release.ProductCode, StringComparison.InvariantCultureIgnoreCase)
                && string.Equals(productVersionsTitle, release.Version.Title, StringComparison.InvariantCultureIgnoreCase)
                && versionType == releaseType;
        }

        /// <summary>
        /// Builds one package per InstallerInfo of the version. An empty array is reported, but an
        /// empty ProductInstallInfo is still returned.
        /// </summary>
        private ProductInstallInfo CreateProductInstallInfo(ProductVersionWithLicense version)
        {
            if (version.InstallerInfos.Length == 0)
            {
                this.ReportMissingInstallerInfos(version);
            }

            List<IInstallPackage> packages = new List<IInstallPackage>();

            InstallerInfoRepository repository = this.productInfoService.InstallerInfoRepository;
            Telerik.CommonInstaller.DataModels.LicenseType licenseType = DataModelLicenceTypeExtensions.ToDataLayerLicenseType(version.LicenseType);
            foreach (InstallerInfo info in version.InstallerInfos)
            {
                // The download option is null on this path; the file id, size and name come from
                // the installer info itself.
                DownloadSourceInfo downloadInfo = repository.GetTelerikWebsiteDownloadInfo(version.ProductCode, version.ProductVerion, info.ProductFileId, null, licenseType, info.FileSize, info.DownloadName);
                MsiInstallerInfo installInfo = repository.GetInstallerInfo(info.ProductFileXMLConfiguration); ;
                packages.Add(new BasicInstallPackage(installInfo, downloadInfo));
            }

            return new ProductInstallInfo(packages);
        }

        /// <summary>
        /// Builds one package per release file. The installer info is parsed from the file's
        /// UserData, which CheckReleaseIntegrity requires to be non-empty when callers run it
        /// first. The file id is found by matching the parsed MSI product code against the
        /// version's installer infos.
        /// </summary>
        private ProductInstallInfo CreateProductInstallInfoNew(int productId, Release release, ProductVersionWithLicense productVersion)
        {
            List<IInstallPackage> packages = new List<IInstallPackage>();

            InstallerInfoRepository repository = this.productInfoService.InstallerInfoRepository;
            // The license type here comes from the release's DownloadType, not from the version's
            // license text.
            Telerik.CommonInstaller.DataModels.LicenseType licenseType = DataModelLicenceTypeExtensions.ToDataLayerLicenseType(release.DownloadType.ToString());

            foreach (var file in release.Files)
            {
                DownloadOptionFile downloadOption = new DownloadOptionFile()
                {
                    ProductId = productId,
                    FileId = file.Id,
                    Hash = file.Hash, 
                    Name = file.Name,
                    ReleaseId = release.ReleaseId,
                    DownloadOptionId = release.DownloadOptionId
                };

                MsiInstallerInfo installInfo = repository.GetInstallerInfo(file.UserData);

                // For example, if this file's UserData parses to product code G, the id comes from
                // the version's installer info whose XML configuration also parses to G; without
                // such a match it is 0.
                var productFileId = this.GetProductFileId(installInfo.ProductCode, productVersion);
                DownloadSourceInfo downloadInfo = repository.GetTelerikWebsiteDownloadInfo(release.ProductCode, productVersion.ProductVerion, productFileId, downloadOption, licenseType, file.Size, file.Name);

                packages.Add(new BasicInstallPackage(installInfo, downloadInfo));
            }

            ProductInstallInfo productInstallInfo = new ProductInstallInfo(packages);
            return productInstallInfo;
        }

        /// <summary>
        /// Returns 0 silently when the version or its InstallerInfos is null. It returns 0 and
        /// reports when the array is non-null but nothing matches, which includes an empty array.
        /// Each entry's XML configuration is parsed in turn until the first match.
        /// </summary>
        private int GetProductFileId(Guid productCode, ProductVersionWithLicense productVersion)
        {
            int productFileId = 0;

            if (productVersion != null && productVersion.InstallerInfos != null)
            {
                InstallerInfoRepository installerInfoRepository = this.productInfoService.InstallerInfoRepository;
                InstallerInfo matchingInstallerInfo = productVersion
                        .InstallerInfos
                        .FirstOrDefault(ii => installerInfoRepository.GetInstallerInfo(ii.ProductFileXMLConfiguration).ProductCode == productCode);

                if (matchingInstallerInfo != null)
                {
                    productFileId = matchingInstallerInfo.ProductFileId;
                }
                else
                {
                    ReportInvalidMismatchingUserDataConfiguration(productVersion);
                }
            }

            return productFileId;
        }

        private void ReportMissingInstallerInfos(ProductVersionWithLicense version)
        {
            // The Reason entry repeats the metric type, and the whole version object is attached.
            var metrics = new Dictionary<string, object> { { "Version", version }, { "Reason", MissingInstallerInfosMetricType} };
            productVersionServiceWrapper.ReportMetricsAsync(MissingInstallerInfosMetricType, metrics);
        }

        /// <summary>
        /// Shares the InvalidInstallerConfiguration type with ReportInvalidInstallerConfiguration;
        /// only the Reason value tells the two apart.
        /// </summary>
        private void ReportInvalidMismatchingUserDataConfiguration(ProductVersionWithLicense version)
        {
            var metrics = new Dictionary<string, object> { { "Version", version }, { "Reason", "MismatchingUserData" } };
            this.productVersionServiceWrapper.ReportMetricsAsync(InvalidInstallerConfigurationMetricType, metrics);
        }

        private void ReportInvalidInstallerConfiguration(string collectionCode)
        {
            // Sent when the session collection has no non-empty activation email template.
            var metrics = new Dictionary<string, object> { { "ConfigurationCode", collectionCode }, { "Reason", "MissingActivationEmailTemplate" } };
            this.productVersionServiceWrapper.ReportMetricsAsync(InvalidInstallerConfigurationMetricType, metrics);
        }

        private  void ReportMissingRelease(Product product, string reason)
        {
            // Carries only the product name and the reason; it is used when the version record or
            // the release is absent.
            var metrics = new Dictionary<string, object> { { "Product", product.Name }, { "Reason", reason } };
            productVersionServiceWrapper.ReportMetricsAsync(MissingReleaseMetricType, metrics);
        }

        private  void ReportMissingRelease(Product product, ProductVersionWithLicense version, string reason)
        {
            // This overload also attaches the version object that found no matching release.
            var metrics = new Dictionary<string, object> { { "Product", product.Name }, { "Version", version }, { "Reason", reason } };
            productVersionServiceWrapper.ReportMetricsAsync(MissingReleaseMetricType, metrics);
        }

        private void ReportInvalidPackagePolicy(Product product)
        {
            // Carries only the product name, without the unparsable value or a reason.
            var metrics = new Dictionary<string, object> { { "Product", product.Name } };
            productVersionServiceWrapper.ReportMetricsAsync(InvalidPackagePolicyMetricType, metrics);
        }

        /// <summary>
        /// Returns false after reporting only the first problem it finds: null or no files gives
        /// MissingFiles, and the first file with null or empty UserData gives MissingFileUserData.
        /// </summary>
        private bool CheckReleaseIntegrity(Release release)
        {
            if (release.Files == null || release.Files.Length == 0)
            {
                this.ReportInvalidRelease(release, "MissingFiles");
                return false;
            }

            foreach (var file in release.Files)
            {
                if (string.IsNullOrEmpty(file.UserData))
                {
                    this.ReportInvalidRelease(release, "MissingFileUserData");
                    return false;
                }
            }

            return true;
        }

        private void ReportInvalidRelease(Release release, string reason)
        {
            // The whole Release object is attached so that the metric carries all of its fields.
            var metrics = new Dictionary<string, object> { { "Release", release }, { "Reason", reason } };
            productVersionServiceWrapper.ReportMetricsAsync(InvalidReleaseMetricType, metrics);
        }
    }
}
