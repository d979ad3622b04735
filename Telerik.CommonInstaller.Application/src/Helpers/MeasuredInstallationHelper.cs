using Telerik.CommonInstaller.DataAccess;
using Telerik.CommonInstaller.Operations.MeasuredOperations;
using Telerik.WebSite.Data;
using Telerik.WebSite.DataContracts;

namespace Telerik.CommonInstaller.Application.Helpers
{
    /// <summary>
    /// Reports an installation of a release file from the older download system to the product
    /// version service: its start, and at its end the end and, for a new installation, the licence
    /// of the user it was downloaded for.
    /// </summary>
    public class MeasuredInstallationHelper : IOperationMeasurement
    {
        private readonly int fileId;
        private readonly InstallerDownloadInfo downloadInfo;
        private readonly LicenseType licenseType;
        private readonly UserCredential userCredential;
        private readonly bool isNewInstallation;
        private int installationId;

        /// <summary>
        /// The installer's path is not reported; a new installation is an install, any other a
        /// change of an installed product.
        /// </summary>
        public MeasuredInstallationHelper(int fileId, InstallerDownloadInfo downloadInfo, LicenseType licenseType, UserCredential userCredential, string filePath, bool isNewInstallation)
        {
            this.fileId = fileId;
            this.downloadInfo = downloadInfo;
            this.licenseType = licenseType;
            this.userCredential = userCredential;
            this.isNewInstallation = isNewInstallation;
        }

        public void MarkStart()
        {
            var installationAction = this.isNewInstallation ? InstallationAction.Install : InstallationAction.Modify;
            this.installationId = ProductVersionServiceWrapper.Instance.LogInstallationStart(this.userCredential, this.fileId, installationAction, this.licenseType);
        }

        public void MarkEnd()
        {
            ProductVersionServiceWrapper.Instance.LogInstallationEnd(this.installationId);
            if (this.isNewInstallation)
            {
                ProductVersionServiceWrapper.Instance.CreateLicense(this.fileId, this.downloadInfo.ClientId, FileType.Msi, this.licenseType);
            }
        }
    }
}
