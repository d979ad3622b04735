using System;
using Telerik.CommonInstaller.Application.Services;
using Telerik.CommonInstaller.DataAccess.Helpers;

namespace Telerik.CommonInstaller.Application.Helpers
{
    /// <summary>
    /// Tells whether this installer version is older than the one the session's collection asks
    /// for in its additional info ("MinimalSupportedVersion"). Without that entry no version is
    /// deprecated; an entry that is no version is reported and deprecates nothing.
    /// </summary>
    public class DeprecationChecker
    {
        private const string MinimalSupportedVersionKey = "MinimalSupportedVersion";

        private readonly SessionService sessionService;
        private readonly Version applicationVersion;
        private readonly HandledErrorMetricsReporter metricsReporter;

        public DeprecationChecker(SessionService sessionService, Version applicationVersion, HandledErrorMetricsReporter metricsReporter)
        {
            this.sessionService = sessionService;
            this.applicationVersion = applicationVersion;
            this.metricsReporter = metricsReporter;
        }

        public bool IsDeprecated()
        {
            var collection = this.sessionService.SessionInstallerCollection;
            string minimalSupportedVersion;
            if (collection == null || collection.AdditionalInfo == null || !collection.AdditionalInfo.TryGetValue(MinimalSupportedVersionKey, out minimalSupportedVersion))
            {
                return false;
            }

            try
            {
                return this.applicationVersion < new Version(minimalSupportedVersion);
            }
            catch (Exception e)
            {
                this.metricsReporter.ReportAsync(e, "InvalidMinimalSupportedVersion");
                return false;
            }
        }
    }
}
