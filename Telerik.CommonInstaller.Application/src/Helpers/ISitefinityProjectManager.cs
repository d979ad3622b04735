namespace Telerik.CommonInstaller.Application.Helpers
{
    /// <summary>
    /// Sets up a Sitefinity project after the product is installed.
    /// </summary>
    public interface ISitefinityProjectManager
    {
        void ConfigureSitefinityProject();
    }
}
