namespace Telerik.CommonInstaller.Application.Actions.PostInstallActions
{
    /// <summary>
    /// Work run after a package is installed.
    /// </summary>
    public interface IPostInstallAction
    {
        string Title { get; }

        void Execute();
    }
}
