/*
 * Runs one installation from the selection page's choices to the summary page. LEGACY is
 * unchecked, the user logs in and access is verified for what remains. An InstallationService is
 * then started with the pending actions. Its progress events are collected as prefixed strings,
 * and its dialog requests are answered through the recording dialogs. Once it finishes, the
 * session is ended as failed and the summary page is built over the result. The assertions compare
 * the stub's recorded calls, the progress messages, the single dialog, each product's finish state
 * and error details, and the page's outcome.
 */
using System.Collections.Generic;
using System.Linq;
using Telerik.CommonInstaller.Application.ErrorReports.ProductInstallation;
using Telerik.CommonInstaller.Application.Helpers;
using Telerik.CommonInstaller.Application.Services;
using Telerik.CommonInstaller.Tests.ApplicationJobs;
using Telerik.CommonInstaller.Tests.DataAccess;
using Telerik.CommonInstaller.WebInstaller.ViewModels;
using Xunit;

namespace Telerik.CommonInstaller.Tests.PageJobs
{
    /// <summary>
    /// The installation page. Its view model takes the progress and the dialogs through
    /// Dispatcher.Invoke(Action) from the moment the page repository builds it (Mono's WindowsBase
    /// lacks that method), so the page's work starts here at the services it calls, with what the
    /// selection page hands it, and the run ends on the summary page as the repository builds it.
    /// </summary>
    [Collection(ServiceStubCollection.Name)]
    public class InstallationProgressPageTests : IClassFixture<JobsCatalogue>
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so this hands the collection's shared stubs to
        /// the catalogue before every test.
        /// </summary>
        public InstallationProgressPageTests(ServiceStubFixture services, JobsCatalogue catalogue)
        {
            catalogue.Use(services);
        }

        [Fact]
        public void TheChosenProductsInstallWithProgressAnInstallerDialogIsAnsweredAndTheRunEndsOnTheSummary()
        {
            var pages = new Pages(JobsCatalogue.CollectionCode);
            var selection = pages.Repository.GetViewModel<WebInstallerProductSelectionViewModel>();
            // Single throws unless exactly one product has the code LEGACY. Unchecking it leaves
            // CORE and BROKEN as the selections the access check and the installation receive.
            selection.ProductsSelector.Products.Single(p => p.Product.Code == "LEGACY").IsChecked = false;
            AuthenticationService.Instance.Login(JobsCatalogue.UserEmail, JobsCatalogue.UserPassword, false, false);

            // The stub records this call, and the first assertion reads its Selections back.
            AccessVerificationService.Instance.VerifySelectedProductsAccess(selection.GetProductsSelections());
            var service = new InstallationService();
            var tracker = service.ProgressTracker;
            var progress = new List<string>();
            // The service's handlers may run off the test thread, so every add takes the list's
            // lock. Each entry reads the tracker's current values when the event fires and is
            // prefixed with its kind, for example "download 100 Done.".
            tracker.DownloadProgressChanged += (s, e) => { lock (progress) progress.Add("download " + tracker.DownloadProgress + " " + tracker.DownloadProgressMessage); };
            tracker.InstallationProgressChanged += (s, e) => { lock (progress) progress.Add("install " + tracker.InstallationProgress + " " + tracker.InstallationProgressMessage); };
            tracker.CurrentInstallationProgressMessageChanged += (s, e) => { lock (progress) progress.Add("current " + tracker.CurrentInstallationProgressMessage); };
            // Setting DialogResult hands the recording dialogs' preset answer (OK by default) back
            // to the service that asked.
            service.DialogRequested += (s, e) => e.DialogResult = pages.Dialogs.ShowDialog(e.Title, e.Message, e.DialogOptions, e.DialogType);
            // This blocks until InstallationFinished fires or 60 seconds pass.
            var summary = Pages.Install(service, selection.GetPendingProductActions().ToArray());
            // The logged end reason is read back by the LogSessionEnd assertion.
            SessionService.Instance.EndSession(SessionEndReasonType.Failed);
            // CORE is passed as the quick start product, so the page gets its link action when
            // CORE has one.
            var page = pages.Summary(summary, JobsCatalogue.Product(pages.Collection, "CORE"));

            Assert.Equal(new[] { "CORE Install", "BROKEN Install" }, JobsCatalogue.Records("VerifySelectedProductsAccess").Single()["Selections"].Select(s => (string)s["ProductCode"] + " " + (string)s["Selection"]));
            Assert.Contains("download 100 Done.", progress);
            Assert.Contains("install 100 Done.", progress);
            Assert.Contains(progress, p => p.StartsWith("download ") && p.EndsWith("Downloading CORE"));
            Assert.Contains(progress, p => p.StartsWith("install ") && p.EndsWith("Installing BROKEN"));
            Assert.Contains("current Registering product", progress);
            Assert.Equal("Installer Message: There is not enough space on the disk", pages.Dialogs.Shown.Single());
            // Sorting the strings in descending order puts "CORE Success" ahead of "BROKEN
            // Failed", because 'C' sorts after 'B'. The check therefore holds in whatever order
            // the summary lists them.
            Assert.Equal(new[] { "CORE Success", "BROKEN Failed" }, summary.ActionSummaries.Select(s => s.Product.Code + " " + s.FinishState).OrderByDescending(s => s));
            // Assert.IsType fails unless the error info has exactly this type, and returns it
            // cast, so its fields can be read.
            var error = Assert.IsType<ProductInstallationLogErrorInfo>(summary.ActionSummaries.Single(s => s.FinishState == FinishState.Failed).ErrorInfo);
            Assert.Equal(new[] { "The disk is full.", "Free some disk space and run the installer again.", "DiskFull" }, new[] { error.ErrorOverview, error.Solution, error.ErrorCategory });
            Assert.Equal("Failed", (string)JobsCatalogue.Records("LogSessionEnd").Last()["EndReason"]);
            Assert.Equal(new object[] { FinishState.Failed, "Oops, it seems we’ve hit an installation problem." }, new object[] { page.OverallFinishedState, page.SummaryTitle });
        }
    }
}
