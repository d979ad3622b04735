/*
 * Adapts the cached DetectableExtensions lookup to the IInstallationStateEvaluator interface, so
 * results come from that cache and a null detection info yields Uninstalled.
 */
using Telerik.CommonInstaller.Detection;
using Telerik.CommonInstaller.DataModels.Detection;

namespace Telerik.CommonInstaller.Application.Helpers
{
    internal class InstallationStateEvaluator : IInstallationStateEvaluator
    {
        public InstallationState GetInstallationState(DetectionInfoBase detectionInfo)
        {
            return detectionInfo.GetInstallationState();
        }
    }
}
