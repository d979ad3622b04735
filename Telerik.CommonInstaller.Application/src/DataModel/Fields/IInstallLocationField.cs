namespace Telerik.CommonInstaller.Application.DataModel.Fields
{
    /// <summary>
    /// The field that holds the folder a package installs into.
    /// </summary>
    public interface IInstallLocationField : IField
    {
    }
}
