/*
 * Exposes an additional-software entry's id, selection flag, install package and detection
 * condition, all of them settable.
 */
using Telerik.CommonInstaller.DataModels.Detection;

namespace Telerik.CommonInstaller.DataModels.Interfaces
{
    public interface IAdditionalSoftwareInfo
    {
        string Id { get; set; }
        bool Selected { get; set; }
        InstallPackage Package { get; set; }
        DetectionInfoBase Condition { get; set; }        
    }
}
