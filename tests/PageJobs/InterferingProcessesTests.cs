/*
 * Checks the running-application lookup against a real process. With nothing listed running, the
 * SAMPLEUI code yields no names. A copy of /bin/sleep named devenv is then started. While it runs,
 * asking for sampleui and OTHER returns one application name, while OTHER alone returns none, so
 * the match follows the requested codes and accepts a lower-case code.
 */
using System;
using System.Diagnostics;
using System.IO;
using Telerik.CommonInstaller.InstallerUIBase.InterferingProcesses;
using Telerik.CommonInstaller.Tests.ApplicationJobs;
using Telerik.CommonInstaller.Tests.DataAccess;
using Xunit;

namespace Telerik.CommonInstaller.Tests.PageJobs
{
    /// <summary>
    /// The installation page's check for running applications, over the Resources\InterferingProcesses.xml
    /// that ships beside the exe.
    /// </summary>
    [Collection(ServiceStubCollection.Name)]
    public class InterferingProcessesTests : IClassFixture<JobsCatalogue>
    {
        public InterferingProcessesTests(ServiceStubFixture services, JobsCatalogue catalogue)
        {
            catalogue.Use(services);
        }

        [Fact]
        public void AListedProcessIsFoundWhileItRunsAndNothingWhenNoneDoes()
        {
            var detector = new InterferingProcessesDetector();
            Assert.Empty(detector.GetRunningInterferingApplications(new[] { "SAMPLEUI" }));

            string program = Path.Combine(JobsCatalogue.Folder, "devenv");
            // Overwriting lets repeated runs reuse the same path. The copy gives the process the
            // name the lookup searches for.
            File.Copy("/bin/sleep", program, true);
            // Sleeping for 60 seconds keeps the process alive through the checks, and using
            // disposes its handle afterwards.
            using (var process = Process.Start(program, "60"))
            {
                try
                {
                    Assert.Equal(new[] { "Microsoft Visual Studio" }, detector.GetRunningInterferingApplications(new[] { "sampleui", "OTHER" }));
                    Assert.Empty(detector.GetRunningInterferingApplications(new[] { "OTHER" }));
                }
                finally
                {
                    // Killing it in finally stops a failed assertion from leaving the process
                    // asleep.
                    process.Kill();
                }
            }
        }
    }
}
