/*
 * Read-only view of an executable installer: its arguments, Windows Installer flag, log paths and
 * detection.
 */
using Telerik.CommonInstaller.DataModels.Detection;

namespace Telerik.CommonInstaller.DataModels.Interfaces
{
    public interface IExeInstallerInfo : IInstallerInfo, IDetectableComponent
    {
        string CommandLineArguments { get; }
        bool IsWindowsInstallerBased { get; }
        string[] LogFileLocations { get; }
    }
}
