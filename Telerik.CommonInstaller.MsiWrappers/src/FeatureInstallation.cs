/*
 * Wraps a Windows Installer feature record and reports the feature as installed only when its
 * install state is Local, so every other state counts as not installed.
 */
using Microsoft.Deployment.WindowsInstaller;

namespace Telerik.CommonInstaller.MsiWrappers.WindowsInstaller
{
    public class FeatureInstallation
    {
        private readonly Microsoft.Deployment.WindowsInstaller.FeatureInstallation featureInstallation;

        public FeatureInstallation(Microsoft.Deployment.WindowsInstaller.FeatureInstallation featureInstallation)
        {
            this.featureInstallation = featureInstallation;
        }

        public virtual bool IsInstalled
        {
            get { return featureInstallation.State == InstallState.Local; }
        }  
    }
}
