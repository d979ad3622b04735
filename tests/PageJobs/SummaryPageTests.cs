using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using Telerik.CommonInstaller.Application.Actions;
using Telerik.CommonInstaller.Application.Helpers;
using Telerik.CommonInstaller.Application.Services;
using Telerik.CommonInstaller.Tests.ApplicationJobs;
using Telerik.CommonInstaller.Tests.DataAccess;
using Xunit;

namespace Telerik.CommonInstaller.Tests.PageJobs
{
    /// <summary>
    /// The last page. Done shuts the application down through Application.Current (WPF), and the
    /// error reports are sent by the main window's view model, whose page field is a WPF
    /// UserControl; both are left to the program: the window's closing reaches the page through
    /// the shutdown handler, and the page holds the reports that view model sends.
    /// </summary>
    [Collection(ServiceStubCollection.Name)]
    public class SummaryPageTests : IClassFixture<JobsCatalogue>
    {
        private const string ShellFolders = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders";

        public SummaryPageTests(ServiceStubFixture services, JobsCatalogue catalogue)
        {
            catalogue.Use(services);
        }

        [Fact]
        public void TheSummaryOffersTheActionsOfItsResultOpensTheGuideOfAFailedProductAndHoldsItsErrorReport()
        {
            var programs = Path.Combine(JobsCatalogue.Folder, "programs");
            string devenv = Program(Path.Combine(programs, "devenv"));
            Program(Path.Combine(programs, "Core", "Quick Start.lnk"));
            Registry.CurrentUser.CreateSubKey(JobsCatalogue.VisualStudioKey).SetValue("InstallDir", devenv);
            Registry.LocalMachine.CreateSubKey(ShellFolders).SetValue("Common Programs", programs);
            try
            {
                var pages = new Pages(JobsCatalogue.CollectionCode);
                var core = JobsCatalogue.Product(pages.Collection, "CORE");
                AuthenticationService.Instance.Login(JobsCatalogue.UserEmail, JobsCatalogue.UserPassword, false, false);
                var failedRun = Pages.Install(new InstallationService(), new InstallAction(core), new InstallAction(JobsCatalogue.Product(pages.Collection, "BROKEN")));
                var successfulRun = new InstallationSummary();
                successfulRun.Add(failedRun.ActionSummaries.Single(s => s.Product.Code == "CORE"));

                var success = pages.Summary(successfulRun, core);
                var failure = pages.Summary(failedRun, core);
                success.MainAction.Command.Execute(null);
                success.LaunchVisualStudioAction.Command.Execute(null);
                failure.OpenTroubleshootingDialogAction.Command.Execute(null);

                Assert.Same(success.LaunchQuickStartLinkAction, success.MainAction);
                Assert.Equal("Core Quick Start", success.MainAction.Label);
                Assert.Equal(new[] { true, true, true, true, false, false }, Offered(success));
                Assert.Same(failure.DownloadOfflineInstallerAction, failure.MainAction);
                Assert.Equal(new[] { false, false, false, true, true, true }, Offered(failure));
                Assert.Equal("Broken Kit", pages.Dialogs.TroubleshootingGuides.Single().ProductInfo.ProductName);
                JobsCatalogue.WaitUntil(() => File.Exists(devenv + ".ran") && File.Exists(Path.Combine(programs, "Core", "Quick Start.lnk.ran")));
                Assert.Contains("File.SelectProjectTemplate", File.ReadAllText(devenv + ".ran"));
                foreach (var action in new[] { "QuickStartLink", "LaunchVisualStudio", "Troubleshooting" })
                {
                    JobsCatalogue.WaitUntil(() => JobsCatalogue.Records("TrackingEvent").Any(r => (string)r["Type"] == "FinalAction" && r["Data"].ToString().Contains(action)));
                }

                // Closing the window after the failure sends the reports the page gathered.
                Assert.True(failure.ShouldSendErrorReport);
                Assert.Contains("There is not enough space on the disk", failure.ErrorReports.Single().GetFormattedReport());

                // The user asked for the downloads to be cleared when the window closes.
                Assert.NotEmpty(Directory.GetFiles(InstallationHelper.Instance.DownloadDir));
                failure.ShouldCleanDownloadsFolder = true;
                pages.ShutdownHandler.RequestShutdown(new CancelEventArgs());
                Assert.Empty(Directory.GetFiles(InstallationHelper.Instance.DownloadDir));
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(JobsCatalogue.VisualStudioKey);
                Registry.LocalMachine.OpenSubKey(ShellFolders, true).DeleteValue("Common Programs");
            }
        }

        /// <summary>
        /// Visual Studio, quick start, demos, documentation, support and offline installers: the
        /// ones the page shows beside its main action.
        /// </summary>
        private static bool[] Offered(WebInstaller.ViewModels.SummaryPageViewModel page)
        {
            return new[] { page.LaunchVisualStudioAction, page.DemosAction, page.DocumentationAction, page.SupportAction, page.DownloadOfflineInstallerAction, page.OpenTroubleshootingDialogAction }
                .Select(a => a.IsVisible || a == page.MainAction).ToArray();
        }

        /// <summary>
        /// A program that writes its arguments beside itself when started.
        /// </summary>
        private static string Program(string path)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, "#!/bin/sh\necho \"$@\" > \"$0.ran\"\n");
            Process.Start("chmod", "+x \"" + path + "\"").WaitForExit();
            return path;
        }
    }
}
