/*
 * Finds which configured interfering applications are running for a set of product codes. The
 * configured list is filtered to processes that affect any of the given products, and repeats are
 * removed. Each process name is then checked with the process detector, and the application names
 * of those found are returned. Failures are reported and turned into an empty result rather than
 * thrown.
 */
namespace Telerik.CommonInstaller.InstallerUIBase.InterferingProcesses
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Telerik.CommonInstaller.DataAccess;
    using Telerik.CommonInstaller.DataAccess.Helpers;
    using Telerik.CommonInstaller.DataModels;
    using Telerik.CommonInstaller.SystemWrappers.OperatingSystem;

    public class InterferingProcessesDetector
    {
        private readonly IEnumerable<InterferingProcess> interferingProcesses;
        private readonly IProcessDetector processDetector;
        private readonly HandledErrorMetricsReporter handledErrorsReporter;

        /// <summary>
        /// Default wiring takes the interfering-process list from ConfigurationInfoService.Instance
        /// and creates concrete detector and reporter instances; the other constructor accepts all
        /// three.
        /// </summary>
        public InterferingProcessesDetector()
            : this(
            ConfigurationInfoService.Instance.ProcessClassifier.InterferingProcesses,
            new ProcessDetector(),
            new HandledErrorMetricsReporter())
        {
        }

        public InterferingProcessesDetector(IEnumerable<InterferingProcess> interferingProcesses, IProcessDetector processDetector, HandledErrorMetricsReporter handledErrorsReporter)
        {
            this.interferingProcesses = interferingProcesses;
            this.processDetector = processDetector;
            this.handledErrorsReporter = handledErrorsReporter;
        }

        /// <summary>
        /// Names are added in the order processes are checked, and two processes sharing one
        /// application name add that name twice. A null productCodes throws inside the try, so it
        /// also yields an empty list.
        /// </summary>
        public IEnumerable<string> GetRunningInterferingApplications(IEnumerable<string> productCodes)
        {
            try
            {
                var runningInterferingApps = new List<string>();
                var distinctInterferingProcesses = this.GetDistinctInterferingProcesses(productCodes);

                foreach (var process in distinctInterferingProcesses)
                {
                    var processDetected = this.processDetector.DetectRunningProcess(process.ProcessName);

                    if (processDetected)
                    {
                        runningInterferingApps.Add(process.ApplicationName);
                    }
                }

                return runningInterferingApps;
            }
            catch (Exception exc)
            {
                // Handle the errors silently, because this is not critical functionality for continuing the install process.
                this.handledErrorsReporter.ReportAsync(exc, "RunningInterferringApplicationsRetrievingError");

                // Results gathered before the failure are discarded.
                return new List<string>();
            }
        }

        private IEnumerable<InterferingProcess> GetDistinctInterferingProcesses(IEnumerable<string> productCodes)
        {
            var allInterferingProcesses = new List<InterferingProcess>();

            foreach (var productCode in productCodes)
            {
                // Product codes match case-insensitively and culture-invariantly, so PRODUCTA
                // matches ProductA.
                var interferingProcessesForProduct = this.interferingProcesses.Where(ip => ip.AffectedProducts.Any(pc => pc.Equals(productCode, StringComparison.InvariantCultureIgnoreCase))).ToList();

                allInterferingProcesses.AddRange(interferingProcessesForProduct);
            }

            // A process listed for two of the requested products is added twice as the same
            // instance. Distinct keeps only one of them, so that process is checked once.
            return allInterferingProcesses.Distinct();
        }
    }
}
