namespace Telerik.CommonInstaller.Application.DataModel.Fields
{
    /// <summary>
    /// A field whose arguments go to a process started after the install, not to the installer.
    /// </summary>
    public interface IPostInstallField : IField
    {
        string Id { get; }
    }
}
