using Telerik.CommonInstaller.DataModels;

namespace Telerik.CommonInstaller.DataAccess.Helpers
{
    /// <summary>
    /// Finds where a configuration file (such as InstallerInfoRepository) is published: the
    /// downloads service's file link, asked with the file's name in place of a file hash.
    /// </summary>
    public class ConfigurationFileLocator
    {
        private const string ConfigurationFileExtension = ".xml";
        private readonly IDownloadsService downloadsService;

        public ConfigurationFileLocator(IDownloadsService downloadsService)
        {
            this.downloadsService = downloadsService;
        }

        public string GetFileLocation(string fileName)
        {
            var file = new DownloadOptionFile { Hash = fileName, Name = fileName + ConfigurationFileExtension };
            return this.downloadsService.GetFileLocation(file);
        }
    }
}
