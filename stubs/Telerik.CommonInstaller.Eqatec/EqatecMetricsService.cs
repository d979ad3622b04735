// Stand-in for the analytics client (Telerik.CommonInstaller.Eqatec) that the metrics service
// wraps. It sends nothing over the network: every tracked item is appended as one line to a local
// file (the folder in the environment variable EQATEC_RECORDS_DIR, else the user's local
// application data folder), named by the application key.
using System;
using System.IO;

namespace Telerik.CommonInstaller.Eqatec
{
    /// <summary>
    /// The calls the installer makes on the analytics client.
    /// </summary>
    public interface IEqatecMetricsService
    {
        void Start();

        void Stop();

        void SetTrackingEnabled(bool enabled);

        void TrackFeature(string feature);

        void TrackFeatureStart(string feature);

        void TrackFeatureStop(string feature);

        void TrackFlow(string flow, string waypoint);
    }

    /// <summary>
    /// Records what is tracked, while tracking is enabled, in a local file.
    /// </summary>
    public class EqatecMetricsService : IEqatecMetricsService
    {
        private readonly string recordsFilePath;
        private bool trackingEnabled = true;

        private EqatecMetricsService(string appKey)
        {
            var directory = Environment.GetEnvironmentVariable("EQATEC_RECORDS_DIR");
            if (string.IsNullOrEmpty(directory))
            {
                directory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Eqatec");
            }

            Directory.CreateDirectory(directory);
            this.recordsFilePath = Path.Combine(directory, appKey + ".log");
        }

        public static IEqatecMetricsService Create(string appKey)
        {
            return new EqatecMetricsService(appKey);
        }

        public void Start()
        {
            this.Record("Start", string.Empty);
        }

        public void Stop()
        {
            this.Record("Stop", string.Empty);
        }

        public void SetTrackingEnabled(bool enabled)
        {
            this.trackingEnabled = enabled;
        }

        public void TrackFeature(string feature)
        {
            this.Record("Feature", feature);
        }

        public void TrackFeatureStart(string feature)
        {
            this.Record("FeatureStart", feature);
        }

        public void TrackFeatureStop(string feature)
        {
            this.Record("FeatureStop", feature);
        }

        public void TrackFlow(string flow, string waypoint)
        {
            this.Record("Flow", flow + "/" + waypoint);
        }

        private void Record(string kind, string value)
        {
            if (!this.trackingEnabled)
            {
                return;
            }

            lock (this)
            {
                File.AppendAllText(this.recordsFilePath, kind + "\t" + value + Environment.NewLine);
            }
        }
    }
}
