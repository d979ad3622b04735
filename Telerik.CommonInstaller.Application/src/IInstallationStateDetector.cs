using Telerik.CommonInstaller.DataModels.Detection;
using Telerik.CommonInstaller.Detection;

namespace Telerik.CommonInstaller.Application
{
    /// <summary>
    /// Tells whether what a detection info describes is installed.
    /// </summary>
    public interface IInstallationStateDetector
    {
        InstallationState GetInstallationState(DetectionInfoBase detectionInfo);

        InstallationState GetInstallationState(IDetectableComponent component);
    }
}
