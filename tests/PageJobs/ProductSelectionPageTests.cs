/*
 * Tests the product selection page. CORE is installed directly first, so the page shows it as
 * fully installed and preselects only BROKEN and LEGACY. The total estimate is read with LEGACY on
 * and off. Next is pressed with the recording dialogs answering Yes, and navigation events are
 * collected. A missing-prerequisite prompt must appear before a single Next navigation. With
 * nothing chosen, Next must show its hint and not navigate again.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Telerik.CommonInstaller.Application.Helpers;
using Telerik.CommonInstaller.InstallerUIBase.Helpers;
using Telerik.CommonInstaller.InstallerUIBase.Navigation;
using Telerik.CommonInstaller.InstallerUIBase.WebInstallerBase.Navigation;
using Telerik.CommonInstaller.Tests.ApplicationJobs;
using Telerik.CommonInstaller.Tests.DataAccess;
using Telerik.CommonInstaller.WebInstaller.ViewModels;
using Xunit;

namespace Telerik.CommonInstaller.Tests.PageJobs
{
    /// <summary>
    /// The first page: choosing the products of the collection.
    /// </summary>
    [Collection(ServiceStubCollection.Name)]
    public class ProductSelectionPageTests : IClassFixture<JobsCatalogue>
    {
        public ProductSelectionPageTests(ServiceStubFixture services, JobsCatalogue catalogue)
        {
            catalogue.Use(services);
        }

        [Fact]
        public void ChoosingChangesTheEstimateAndNextAsksForThePrerequisiteBeforeLeadingToTheOptions()
        {
            // This runs before the pages are built, so the selection page finds CORE already
            // installed with these features.
            JobsCatalogue.InstallDirectly("Core.msi", "Core,Samples,VsIntegration,Shortcuts");
            var pages = new Pages(JobsCatalogue.CollectionCode);
            // Yes accepts the missing-prerequisite prompt that Next raises, letting navigation go
            // on.
            pages.Dialogs.Answer = DialogOption.Yes;
            var page = pages.Repository.GetViewModel<WebInstallerProductSelectionViewModel>();
            var navigated = new List<NavigationEventArgsBase>();
            page.Navigated += (sender, e) => navigated.Add(e);
            // ToDictionary throws on duplicate codes, so each code here names one product.
            var products = page.ProductsSelector.Products.ToDictionary(p => p.Product.Code);
            // The preselection is captured before any box is toggled.
            var preselected = page.GetPendingProductActions().Select(a => a.Product.Code).OrderBy(c => c).ToArray();

            double both = page.TotalEstimation;
            products["LEGACY"].IsChecked = false;
            double brokenOnly = page.TotalEstimation;
            // LEGACY is checked again so that Next runs with both products and raises its
            // prerequisite prompt.
            products["LEGACY"].IsChecked = true;
            page.NavigateNextCommand.Execute(null);

            Assert.Equal(StateIndicator.Full, products["CORE"].StateIndicator);
            Assert.Equal(new[] { "BROKEN", "LEGACY" }, preselected);
            Assert.True(both > brokenOnly);
            Assert.Contains(pages.Dialogs.Shown, s => s.StartsWith("Missing Prerequisites: ") && s.Contains("Legacy Tools") && s.Contains("Runtime"));
            // Assert.Single fails unless exactly one event was raised. The cast then fails unless
            // that event is a NavigationEventArgs.
            Assert.Equal(NavigationAction.Next, ((NavigationEventArgs)Assert.Single(navigated)).Action);

            // With nothing chosen, Next stays enabled but shows its hint instead of going on.
            products["LEGACY"].IsChecked = false;
            products["BROKEN"].IsChecked = false;
            page.NavigateNextCommand.Execute(null);
            // SpinUntil polls for up to 3000 ms and returns false on timeout, so a hint that is
            // set later still passes.
            Assert.True(SpinWait.SpinUntil(() => page.ShouldShowNextButtonHint, 3000));
            Assert.Single(navigated);
        }
    }
}
