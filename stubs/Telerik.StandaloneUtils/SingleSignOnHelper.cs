// Stand-in for the vendor's single sign-on store (Telerik.StandaloneUtils) that the installer
// shares with its other tools. It keeps the account (mail and token) in a local file: the path in
// the environment variable SSO_ACCOUNT_FILE, else SingleSignOn.txt in the user's local application
// data folder.
using System;
using System.IO;

namespace Telerik.StandaloneUtils
{
    /// <summary>
    /// The saved account; empty fields when none is saved.
    /// </summary>
    public class AccountInfo
    {
        public string Mail { get; set; }

        public string Token { get; set; }
    }

    /// <summary>
    /// Saves, loads and clears the signed-in account.
    /// </summary>
    public static class SingleSignOnHelper
    {
        public static void SaveInfo(string mail, string token)
        {
            var path = GetAccountFilePath();
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllLines(path, new[] { mail ?? string.Empty, token ?? string.Empty });
        }

        public static AccountInfo LoadInfo()
        {
            var path = GetAccountFilePath();
            if (!File.Exists(path))
            {
                return new AccountInfo { Mail = string.Empty, Token = string.Empty };
            }

            var lines = File.ReadAllLines(path);
            return new AccountInfo
            {
                Mail = lines.Length > 0 ? lines[0] : string.Empty,
                Token = lines.Length > 1 ? lines[1] : string.Empty
            };
        }

        public static void ClearSavedInfo()
        {
            var path = GetAccountFilePath();
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }

        private static string GetAccountFilePath()
        {
            var path = Environment.GetEnvironmentVariable("SSO_ACCOUNT_FILE");
            if (string.IsNullOrEmpty(path))
            {
                path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SingleSignOn.txt");
            }

            return path;
        }
    }
}
