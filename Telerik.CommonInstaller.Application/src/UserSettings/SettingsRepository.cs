namespace Telerik.CommonInstaller.Application.UserSettings
{
    /// <summary>
    /// Loads the user settings. After a new version is installed the settings of the previous
    /// version are carried over once, on the first start.
    /// </summary>
    public class SettingsRepository
    {
        public void EnsureSettingsInitialized()
        {
            if (Settings.Default.UpgradeSettings)
            {
                Settings.Default.Upgrade();
                Settings.Default.UpgradeSettings = false;
                Settings.Default.Save();
            }
        }
    }
}
