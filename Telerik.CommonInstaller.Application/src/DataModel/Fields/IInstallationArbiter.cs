namespace Telerik.CommonInstaller.Application.DataModel.Fields
{
    /// <summary>
    /// A field that decides whether its package is installed, changed or removed.
    /// </summary>
    public interface IInstallationArbiter
    {
        bool ShouldInstall { get; }

        bool ShouldModify { get; }

        bool ShouldRemove { get; }
    }
}
