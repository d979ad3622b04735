namespace Telerik.CommonInstaller.Application.Services
{
    /// <summary>
    /// Declares a single operation that turns a given URL string into a processed URL string.
    /// </summary>
    public interface IUrlProcessor
    {
        string GetProcessedUrl(string url);
    }
}
