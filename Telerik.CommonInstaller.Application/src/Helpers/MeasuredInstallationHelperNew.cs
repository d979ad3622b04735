using System.Diagnostics;
using Newtonsoft.Json.Linq;
using Telerik.CommonInstaller.DataAccess;
using Telerik.CommonInstaller.DataModels;
using Telerik.CommonInstaller.Operations.MeasuredOperations;

namespace Telerik.CommonInstaller.Application.Helpers
{
    /// <summary>
    /// Reports an installation of a release file from the downloads service: its start, and at
    /// its end the time it took together with, for a new installation, the licence the service
    /// creates for the file.
    /// </summary>
    public class MeasuredInstallationHelperNew : IOperationMeasurement
    {
        private const string FinishedStatus = "Finished";

        private readonly TelerikWebsiteDownloadSourceKind downloadSource;
        private readonly bool isNewInstallation;
        private readonly Stopwatch stopwatch = new Stopwatch();

        public MeasuredInstallationHelperNew(TelerikWebsiteDownloadSourceKind downloadSource, bool isNewInstallation)
        {
            this.downloadSource = downloadSource;
            this.isNewInstallation = isNewInstallation;
        }

        public void MarkStart()
        {
            this.stopwatch.Start();
            ProductVersionServiceWrapper.Instance.LogInstallationStartAsync(this.downloadSource.File);
        }

        public void MarkEnd()
        {
            this.stopwatch.Stop();
            JObject licenseInfo = this.isNewInstallation ? ProductVersionServiceWrapper.Instance.CreateLicense(this.downloadSource.File) : null;
            ProductVersionServiceWrapper.Instance.LogInstallationEndAsync(this.downloadSource.File, licenseInfo, FinishedStatus, (int)this.stopwatch.Elapsed.TotalSeconds);
        }
    }
}
