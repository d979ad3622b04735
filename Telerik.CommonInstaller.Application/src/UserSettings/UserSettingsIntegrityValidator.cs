using System.Configuration;
using System.IO;

namespace Telerik.CommonInstaller.Application.UserSettings
{
    /// <summary>
    /// Replaces a user settings file that cannot be read with the default settings.
    /// </summary>
    public class UserSettingsIntegrityValidator
    {
        public void EnsureUserSettingsIntegrity()
        {
            try
            {
                ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal);
            }
            catch (ConfigurationErrorsException e)
            {
                if (!string.IsNullOrEmpty(e.Filename) && File.Exists(e.Filename))
                {
                    File.Delete(e.Filename);
                }

                Settings.Default.Reload();
            }
        }
    }
}
