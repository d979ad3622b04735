using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Telerik.CommonInstaller.SystemWrappers.Helpers
{
    /// <summary>
    /// Keeps small settings files encrypted for the current Windows user (DPAPI), so another user
    /// cannot read them.
    /// </summary>
    public static class FileEncoder
    {
        /// <summary>
        /// Overwrites the file with the encrypted UTF-8 text.
        /// </summary>
        public static void Encode(string text, string path)
        {
            var data = ProtectedData.Protect(Encoding.UTF8.GetBytes(text), null, DataProtectionScope.CurrentUser);
            File.WriteAllBytes(path, data);
        }

        public static string Decode(string path)
        {
            var data = ProtectedData.Unprotect(File.ReadAllBytes(path), null, DataProtectionScope.CurrentUser);
            return Encoding.UTF8.GetString(data);
        }
    }
}
