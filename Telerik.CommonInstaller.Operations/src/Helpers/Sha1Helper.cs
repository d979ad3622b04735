/*
 * Computes a file's SHA-1 hash as uppercase hexadecimal text and compares it with an expected
 * value, ignoring case.
 */
using System;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Telerik.CommonInstaller.Operations.Helpers
{
    internal static class Sha1Helper
    {
        public static bool CheckSHA1Hash(string fileLocation, string sha1Hash)
        {
            var calculatedSha1Hash = GetSHA1Hash(fileLocation);

            // The comparison ignores case, so an expected hash written in lowercase still matches
            // the uppercase output of GetSHA1Hash.
            return String.Equals(calculatedSha1Hash, sha1Hash, StringComparison.OrdinalIgnoreCase);
        }

        public static string GetSHA1Hash(string fileLocation)
        {
            StringBuilder sb = new StringBuilder();
            // FileShare.ReadWrite lets the file be hashed while another process still has it open
            // for writing. If the file is missing or locked, the exception reaches the caller.
            using (var fileStream = new FileStream(fileLocation, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                using (var sha1 = SHA1.Create())
                {
                    byte[] hash = sha1.ComputeHash(fileStream);

                    for (int i = 0; i < hash.Length; i++)
                    {
                        // Each byte becomes two uppercase hex digits, so SHA-1's 20 bytes give a
                        // 40-character string. For example, the bytes 0x0A and 0xFF become "0AFF".
                        sb.Append(hash[i].ToString("X2", CultureInfo.InvariantCulture));
                    }
                }
            }

            return sb.ToString();
        }
    }
}
