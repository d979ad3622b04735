/*
 * Runs one metrics session with analytics on and one after setting the registry switch, then
 * compares the records each session writes. The constructor points the EQATEC_RECORDS_DIR
 * environment variable at a fresh temp folder. Dispose restores the variable and removes both the
 * switch value and the folder. Each session uses its own app key, so its records go to a separate
 * "<key>.log" file.
 */
using System;
using System.IO;
using Microsoft.Win32;
using Telerik.CommonInstaller.Application.Metrics;
using Telerik.CommonInstaller.Tests.DataAccess;
using Xunit;

namespace Telerik.CommonInstaller.Tests.ApplicationJobs
{
    /// <summary>
    /// Usage metrics through MetricsServiceBase into the analytics stand-in, tracked as the
    /// program tracks them: start, a page, the user's tracking choice on the selection page, stop.
    /// In the collection of the page tests, whose metrics read the same registry switch.
    /// </summary>
    [Collection(ServiceStubCollection.Name)]
    public class MetricsJobTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own records folder. The
        /// earlier value of the variable, null included, is kept so that Dispose can put it back.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "metrics-jobs-" + Guid.NewGuid().ToString("N"));
        private readonly string previousRecords = Environment.GetEnvironmentVariable("EQATEC_RECORDS_DIR");

        public MetricsJobTests()
        {
            Environment.SetEnvironmentVariable("EQATEC_RECORDS_DIR", this.folder);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("EQATEC_RECORDS_DIR", this.previousRecords);
            using (var key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(MetricsServiceActiveChecker.RegistryKey, true))
            {
                // DeleteValue with false does not throw when the value was never written, and
                // key?. covers a missing key. Cleanup therefore works whether or not the test
                // reached the switch.
                key?.DeleteValue(MetricsServiceActiveChecker.RegistryValueName, false);
            }

            if (Directory.Exists(this.folder))
            {
                Directory.Delete(this.folder, true);
            }
        }

        [Fact]
        public void StartPagesAndStopAreTrackedAndNothingWhileTheRegistrySwitchTurnsAnalyticsOff()
        {
            string[] tracked = this.TrackASession("on");
            // The switch is written only after the first session, so that session runs with
            // analytics on. This is the same 32-bit view of LocalMachine that Dispose cleans.
            using (var key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).CreateSubKey(MetricsServiceActiveChecker.RegistryKey))
            {
                key.SetValue(MetricsServiceActiveChecker.RegistryValueName, 1);
            }

            string[] trackedWhileOff = this.TrackASession("off");

            // Each line is an event kind, a tab and a name. Start and Stop have an empty name,
            // "Selection" fills PageTiming_{0}, and TrackFlow joins SpecificFlow and "Options"
            // with a slash. SetTrackingEnabled writes no line of its own.
            Assert.Equal(new[] { "Start\t", "FeatureStart\tOverallProcess", "FeatureStart\tPageTiming_Selection", "FeatureStop\tPageTiming_Selection", "Flow\tInstaller_JOBS/Options", "FeatureStop\tOverallProcess", "Stop\t" }, tracked);
            Assert.Empty(trackedWhileOff);
        }

        private string[] TrackASession(string appKey)
        {
            var metrics = new MetricsServiceBase(new Names(appKey), new Names(appKey), new MetricsServiceActiveChecker());
            metrics.TrackAppStart();
            metrics.TrackPageStart("Selection");
            metrics.SetTrackingEnabled(true);
            metrics.TrackPageStop("Selection");
            metrics.TrackFlow("Options");
            metrics.TrackAppStop();
            var records = Path.Combine(this.folder, appKey + ".log");
            // A missing file gives an empty array, so the off session passes whether the service
            // wrote an empty file or no file.
            return File.Exists(records) ? File.ReadAllLines(records) : new string[0];
        }

        /// <summary>
        /// The program's metrics settings and names are the WebInstaller's; these are the same kind.
        /// </summary>
        private class Names : IMetricsSettings, ITrackingConstantsBase
        {
            public Names(string appKey)
            {
                this.AppKey = appKey;
            }

            public string AppKey { get; private set; }

            public string AggregateFlow => null;

            public string SpecificFlow => "Installer_JOBS";

            public string OverallProcessFeatureTiming => "OverallProcess";

            public string PageTimingFormatString => "PageTiming_{0}";

            public string AuthenticationLogin => "Authentication.Login";

            public string AuthenticationRegistration => "Authentication.Registration";
        }
    }
}
