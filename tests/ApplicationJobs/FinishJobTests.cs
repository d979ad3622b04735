using System.IO;
using Microsoft.Win32;
using Telerik.CommonInstaller.Application.Helpers;
using Telerik.CommonInstaller.Application.Services;
using Telerik.CommonInstaller.Tests.DataAccess;
using Xunit;

namespace Telerik.CommonInstaller.Tests.ApplicationJobs
{
    /// <summary>
    /// The summary's follow-up pieces over an installed product: the Visual Studio that its
    /// project templates integrate with, its quick-start link, and the download folder clean-up.
    /// </summary>
    [Collection(ServiceStubCollection.Name)]
    public class FinishJobTests : IClassFixture<JobsCatalogue>
    {
        private const string ShellFolders = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders";

        public FinishJobTests(ServiceStubFixture services, JobsCatalogue catalogue)
        {
            catalogue.Use(services);
        }

        [Fact]
        public void VisualStudioAndTheQuickStartLinkAreFoundAndTheDownloadFolderIsCleared()
        {
            var programs = Path.Combine(JobsCatalogue.Folder, "programs");
            Directory.CreateDirectory(Path.Combine(programs, "Core"));
            File.WriteAllText(Path.Combine(programs, "Core", "Quick Start.lnk"), "shortcut");
            var download = Path.Combine(InstallationHelper.Instance.DownloadDir, "Core.msi");
            File.WriteAllText(download, "package");
            try
            {
                Registry.CurrentUser.CreateSubKey(JobsCatalogue.VisualStudioKey).SetValue("InstallDir", Path.Combine(JobsCatalogue.Folder, "devenv.exe"));
                Registry.LocalMachine.CreateSubKey(ShellFolders).SetValue("Common Programs", programs);
                JobsCatalogue.InstallDirectly("Core.msi", "Core,VsIntegration");
                var core = JobsCatalogue.Product(ProductService.Instance.GetProductCollection(JobsCatalogue.CollectionCode), "CORE");

                var studio = new VisualStudioDetector(new[] { core }).GetLatestStudioWithTelerikProjectTemplates();
                var link = new QuickStartLinkHelper().GetQuickStartLink(core);
                new DirectoryCleaner().CleanDownloads();

                Assert.NotNull(studio);
                Assert.Equal(new[] { "Core Quick Start", Path.Combine(programs, @"Core\Quick Start.lnk") }, new[] { link.LinkTitle, link.LinkPath });
                Assert.False(File.Exists(download));
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(JobsCatalogue.VisualStudioKey, false);
                Registry.LocalMachine.OpenSubKey(ShellFolders, true).DeleteValue("Common Programs", false);
            }
        }
    }
}
