/*
 * Groups download and install locations, version options and proxy preferences. The constructor
 * creates an empty ProxySettings, so that property is non-null until a caller replaces it.
 */
namespace Telerik.CommonInstaller.Application.UserSettings
{
    public class UserSettings
    {
        public UserSettings()
        {
            this.ProxySettings = new ProxySettings();
        }

        public string DownloadLocation { get; set; }

        public string InstallLocation { get; set; }

        public bool KeepPreviousParallelVersions { get; set; }

        public bool OfferBetaVersions { get; set; }

        public ProxySettings ProxySettings { get; set; }
    }
}
