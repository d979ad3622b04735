using System;
using System.Security.Cryptography;
using System.Text;

namespace Telerik.CommonInstaller.Application.Encryption
{
    /// <summary>
    ///     This class encrypts / decrypts a string using the Data Protection API (DPAPI). The string is input as a string and
    ///     encrypted using the Encrypt method. The result is returned in Base64 encoding. Both the methods (Encrypt/Decrypt)
    ///     have an additional optional entropy parameter which can be used to make the encrypted data more difficult to detect.
    /// </summary>
    public class StringEncryptor : IStringEncryptor
    {
        /// <summary>
        /// Holds the encoding used for encrypting and decrypting of the string.
        /// </summary>
        private readonly Encoding encoding;

        /// <summary>
        /// Initializes a new instance of the <see cref="StringEncryptor"/> class.
        /// </summary>
        /// <param name="encoding">The encoding to use for encrypting and decrypting string.</param>
        public StringEncryptor(Encoding encoding)
        {
            // The same encoding must be used for Encrypt and Decrypt, or decrypted text will be
            // corrupted.
            this.encoding = encoding;
        }

        /// <summary>
        /// Encrypts the specified user data.
        /// </summary>
        /// <param name="userData">The user data.</param>
        /// <param name="entropy">The entropy.</param>
        /// <returns>Encrypted string.</returns>
        public string Encrypt(string userData, byte[] entropy = null)
        {
            try
            {
                var userDataBytes = this.encoding.GetBytes(userData);
                // CurrentUser scope means only the same Windows user can decrypt the result. The
                // same entropy must be passed again to Decrypt.
                var protectedData = ProtectedData.Protect(userDataBytes, entropy, DataProtectionScope.CurrentUser);
                return Convert.ToBase64String(protectedData);
            }
            catch (Exception)
            {
                // Any failure, including null input, is reported as null rather than as an
                // exception.
                return null;
            }
        }

        /// <summary>
        /// Decrypts the specified encrypted data.
        /// </summary>
        /// <param name="encryptedData">The encrypted data.</param>
        /// <param name="entropy">The entropy.</param>
        /// <returns>Decrypted string.</returns>
        public string Decrypt(string encryptedData, byte[] entropy = null)
        {
            try
            {
                var value = Convert.FromBase64String(encryptedData);
                // Invalid Base64, data from another user, or a mismatched entropy all end up
                // returning null.
                var decryptedData = ProtectedData.Unprotect(value, entropy, DataProtectionScope.CurrentUser);
                return encoding.GetString(decryptedData);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
