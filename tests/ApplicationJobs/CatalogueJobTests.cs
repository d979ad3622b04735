/*
 * Loads the JOBS collection through ProductService against the server that JobsCatalogue runs, the
 * same way the main window loads it. The ServiceStubFixture collection supplies the shared service
 * fixture. IClassFixture gives all tests in the class one JobsCatalogue, whose Use starts its
 * server once and clears the installed table before each test. The test installs Legacy.msi
 * directly and then checks the collection's titles, product order, details, licences, installed
 * state and download source.
 */
using System.Linq;
using Telerik.CommonInstaller.Application.DataModel;
using Telerik.CommonInstaller.Application.Services;
using Telerik.CommonInstaller.DataModels;
using Telerik.CommonInstaller.Tests.DataAccess;
using Xunit;
using LicenseType = Telerik.CommonInstaller.Application.DataModel.LicenseType;

namespace Telerik.CommonInstaller.Tests.ApplicationJobs
{
    /// <summary>
    /// The collection's catalogue, loaded by ProductService as the main window loads it.
    /// </summary>
    [Collection(ServiceStubCollection.Name)]
    public class CatalogueJobTests : IClassFixture<JobsCatalogue>
    {
        public CatalogueJobTests(ServiceStubFixture services, JobsCatalogue catalogue)
        {
            // Use runs before each test and empties the installed table, so direct installs must
            // come after it.
            catalogue.Use(services);
        }

        [Fact]
        public void TheCollectionComesWithDetailsVersionsLicencesAndInstalledState()
        {
            // Legacy.msi has the single feature Core, so installing Core makes LEGACY fully
            // installed.
            JobsCatalogue.InstallDirectly("Legacy.msi", "Core");

            ProductCollection collection = ProductService.Instance.GetProductCollection(JobsCatalogue.CollectionCode);

            Assert.Equal("Application Jobs", collection.Title);
            Assert.Equal("JobsActivation", collection.ActivationEmailTemplate);
            // Products come in the order of the catalogue's collection list.
            Assert.Equal(new[] { "CORE", "LEGACY", "BROKEN" }, collection.Products.Select(p => p.Code));
            var core = JobsCatalogue.Product(collection, "CORE");
            var legacy = JobsCatalogue.Product(collection, "LEGACY");
            // The group is the catalogue's ProductGroup, and the Free licence follows from release
            // 1's download type. CORE was not installed here.
            Assert.Equal(new object[] { "Core Suite", "Controls for desktop applications", "JOBS", "2024.1.1", LicenseType.Free, DevelopmentStage.Stable, ProductInstallationState.NotInstalled },
                new object[] { core.Name, core.Description, core.Group, core.Version, core.LicenseType, core.DevelopmentStage, core.ProductInstallationState });
            // LEGACY's release has the Trial download type, and the direct install has marked it
            // fully installed.
            Assert.Equal(new object[] { "1.0.0", LicenseType.Trial, ProductInstallationState.FullyInstalled },
                new object[] { legacy.Version, legacy.LicenseType, legacy.ProductInstallationState });
            // CORE carries the new-downloads tag, so its one package comes from a download source
            // that names the catalogue's file.
            Assert.Equal(new[] { "Core.msi" }, core.InstallInfo.InstallPackages.Select(p => ((DownloadSourceInfo)p.SourceInfo).TargetFileName));
        }
    }
}
