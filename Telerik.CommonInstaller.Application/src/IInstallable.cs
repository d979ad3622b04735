using Telerik.CommonInstaller.DataModels.Interfaces;

namespace Telerik.CommonInstaller.Application
{
    /// <summary>
    /// Something with packages to install.
    /// </summary>
    public interface IInstallable
    {
        IInstallInfo InstallInfo { get; }
    }
}
