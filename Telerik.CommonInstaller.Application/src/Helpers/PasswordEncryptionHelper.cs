/*
 * Protects and unprotects strings with the Windows data protection API for the current user, using
 * a fixed entropy array and UTF-16 text, and returns protected bytes as Base64. Every failure,
 * including a null input, is rethrown as InvalidOperationException with the original exception
 * inside.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Telerik.CommonInstaller.Application.Helpers
{
    public static class PasswordEncryptionHelper
    {
        private static byte[] entropy = Encoding.Unicode.GetBytes("ENTROPY_PLACEHOLDER");

        public static string EncryptString(string input)
        {
            try
            {
                byte[] encryptedData = ProtectedData.Protect(
                   Encoding.Unicode.GetBytes(input),
                   entropy,
                   DataProtectionScope.CurrentUser);

                return Convert.ToBase64String(encryptedData);
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException("Password encryption failed.", ex);
            }
        }

        public static string DecryptString(string encryptedData)
        {
            try
            {
                // Decrypting needs the same user account and entropy that EncryptString used;
                // invalid Base64, or data protected by another user, ends up in the catch.
                byte[] dataToDecrypt = Convert.FromBase64String(encryptedData);

                byte[] decryptedData = ProtectedData.Unprotect(
                    dataToDecrypt,
                    entropy,
                    DataProtectionScope.CurrentUser);

                return Encoding.Unicode.GetString(decryptedData);
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException("Password decryption failed.", ex);
            }
        }
    }
}
