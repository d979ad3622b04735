/*
 * Read-only pairing of an installer description with its source information.
 */
namespace Telerik.CommonInstaller.DataModels.Interfaces
{
    public interface IInstallPackage
    {
        IInstallerInfo Installer { get; }
        SourceInfoBase SourceInfo { get; }
    }
}
