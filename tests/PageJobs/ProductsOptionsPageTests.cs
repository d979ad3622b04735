/*
 * Tests the options page with only CORE selected. An InstallDir value is written under the
 * catalogue's registry key for the length of the test, and the key is deleted in finally. Hovering
 * over Next must make the licence hint visible, until the licence is accepted. A relative folder
 * must be refused and an absolute one kept. The demo, shortcut and integration choices must turn
 * into CORE's msi arguments.
 */
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.Win32;
using Telerik.CommonInstaller.Application.DataModel.Fields;
using Telerik.CommonInstaller.Tests.ApplicationJobs;
using Telerik.CommonInstaller.Tests.DataAccess;
using Telerik.CommonInstaller.WebInstaller.ViewModels;
using Xunit;

namespace Telerik.CommonInstaller.Tests.PageJobs
{
    /// <summary>
    /// The options page. Its Next checks the licence, the folder and the disk space in
    /// CheckShouldNavigateToNextPage, which calls Dispatcher.Invoke(Action) (Mono's WindowsBase
    /// lacks it), so the page is followed up to the state that check reads.
    /// </summary>
    [Collection(ServiceStubCollection.Name)]
    public class ProductsOptionsPageTests : IClassFixture<JobsCatalogue>
    {
        public ProductsOptionsPageTests(ServiceStubFixture services, JobsCatalogue catalogue)
        {
            catalogue.Use(services);
        }

        [Fact]
        public void AnInvalidFolderIsRefusedAValidOneKeptTheChoicesReachTheFeaturesAndTheLicenceHoldsTheWay()
        {
            // CreateSubKey opens the key if it already exists, so a leftover key from an earlier
            // run does not stop the test.
            Registry.CurrentUser.CreateSubKey(JobsCatalogue.VisualStudioKey).SetValue("InstallDir", Path.Combine(JobsCatalogue.Folder, "devenv"));
            try
            {
                var pages = new Pages(JobsCatalogue.CollectionCode);
                var selection = pages.Repository.GetViewModel<WebInstallerProductSelectionViewModel>();
                // Unchecking every other product leaves CORE as the only product, and the Single
                // calls on the customization lists below rely on that.
                foreach (var product in selection.ProductsSelector.Products.Where(p => p.Product.Code != "CORE"))
                {
                    product.IsChecked = false;
                }

                // The options page comes from the same repository after the selection change, so
                // it starts from a CORE-only selection.
                var page = pages.Repository.GetViewModel<ProductsOptionsPageViewModel>();
                var core = JobsCatalogue.Product(pages.Collection, "CORE");
                var folder = page.InstallLocationFieldViewModel.DirectoryBrowserViewModel;
                // This is read before the hover, to show the hint was not up at first.
                bool licenceHintAtFirst = page.ShouldShowLicenseAgreementHint;
                page.GoToNextStepMouseEnterCommand.Execute(null);
                // The hint may become visible after a delay, so SpinUntil polls for up to 3000 ms.
                Assert.True(SpinWait.SpinUntil(() => page.LicenseAgreementHintVisible, 3000));
                page.LicenseAgreementAccepted = true;

                // A relative path must set ContainsErrors. The absolute folder set next must clear
                // it.
                folder.BrowsedLocation = "relative/folder";
                bool refused = folder.ContainsErrors;
                folder.BrowsedLocation = JobsCatalogue.Folder;
                // Turning demos on and both desktop shortcuts and integration off leaves Core and
                // Samples as the features CORE installs.
                page.DemosCustomizationViewModel.Products.Single().DemosFeatureViewModel.IsSelected = true;
                page.DesktopShortcutsCustomizationViewModel.ShouldCreateDesktopShortcuts = false;
                page.VisualStudioIntegrationCustomizationViewModel.Products.Single().VisualStudioIntegrationFeaturesViewModels.Single().IsSelected = false;

                Assert.Equal(new[] { true, true, false, false }, new[] { licenceHintAtFirst, refused, folder.ContainsErrors, page.ShouldShowLicenseAgreementHint });
                // The chosen folder comes back quoted after INSTALLDIR=.
                Assert.Equal("INSTALLDIR=\"" + JobsCatalogue.Folder + "\"", core.InstallFields.OfType<InstallLocationField>().Single().GetArguments());
                // With the choices above, ADDLOCAL lists Core and Samples only, and drops
                // Shortcuts and VsIntegration.
                Assert.Equal("ADDLOCAL=Core,Samples", core.InstallFields.OfType<FeatureSetField>().Single().GetArguments());
            }
            finally
            {
                // DeleteSubKeyTree removes the key and its values even when an assertion failed.
                Registry.CurrentUser.DeleteSubKeyTree(JobsCatalogue.VisualStudioKey);
            }
        }
    }
}
