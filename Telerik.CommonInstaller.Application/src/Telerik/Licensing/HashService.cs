using System;
using System.Security.Cryptography;
using System.Text;

namespace Telerik.Licensing
{
    /// <summary>
    /// A stateless hashing service shared through GetInstance. The constructor is private, so
    /// instances come only from there.
    /// </summary>
    internal class HashService : IHashingService
    {
        // HashService is a singleton, to decrease the memory used for hashing.
        private static readonly object serviceLock = new object();
        static IHashingService service;


        private HashService() { }

        /// <summary>
        /// Gets an instance of the HashService class.
        /// </summary>
        /// <returns>An instance of the HashService class.</returns>
        public static IHashingService GetInstance()
        {
            // Double-checked lock, so racing threads create only one instance.
            if (service == null)
            {
                lock (serviceLock)
                {
                    if (service == null)
                    {
                        service = new HashService();
                    }
                }
            }

            return service;
        }
        /// <summary>
        /// Creates a Base64-encoded SHA1 hash of a given input.
        /// </summary>
        /// <param name="input">The input to be hashed.</param>
        /// <returns>A Base64-encoded SHA1 hash of the given input.</returns>
        public string Sha256(string input)
        {
            // The digest is SHA-1: 20 bytes, encoded as 28 Base64 characters ending in one '='. A
            // null input throws.
            var crypt = new SHA1CryptoServiceProvider();
            var bytes = Encoding.UTF8.GetBytes(input);
            var crypto = crypt.ComputeHash(bytes);
            return Convert.ToBase64String(crypto);
        }
    }
}
