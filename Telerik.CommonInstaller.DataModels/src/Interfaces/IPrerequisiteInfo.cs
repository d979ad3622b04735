/*
 * A prerequisite: the package that provides it, the condition checked for it, and whether it is
 * critical.
 */
using Telerik.CommonInstaller.DataModels.Detection;

namespace Telerik.CommonInstaller.DataModels.Interfaces
{
    public interface IPrerequisiteInfo
    {
        IInstallPackage InstallPackage { get; }
        DetectionInfoBase PrerequisiteCondition { get; }
        bool Critical { get; }        
    }
}
