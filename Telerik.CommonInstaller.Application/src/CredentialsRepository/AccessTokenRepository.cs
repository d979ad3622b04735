/*
 * Stores an access token and refresh token pair as encrypted string values under one key in the
 * current user's registry hive, and reads the pair back. Every write goes through the private
 * SetAccessToken, which creates the key if needed and encrypts each token with the shared entropy
 * bytes. GetAccessToken opens the same key and decrypts both values with those same bytes, so the
 * write and read sides must keep the key name, value names and entropy in step. Clearing
 * overwrites both values instead of deleting them.
 */
using Telerik.CommonInstaller.Application.Encryption;
using Telerik.CommonInstaller.DataModels;
using Telerik.CommonInstaller.SystemWrappers.Registry;
using Telerik.CommonInstaller.SystemWrappers.Registry.Interfaces;

namespace Telerik.CommonInstaller.Application.CredentialsRepository
{
    public class AccessTokenRepository : IAccessTokenRepository
    {
        private const string TelerikRegistryKeyName = @"Software\Telerik";
        private const string AccessTokenValueName = @"AccessToken";
        private const string RefreshTokenValueName = @"RefreshToken";

        private readonly IRegistryOperator registryOperator;
        private readonly IStringEncryptor stringEncryptor;
        /// <summary>
        /// The same entropy bytes are passed to every Encrypt and Decrypt call, so a read uses
        /// exactly what the matching write used.
        /// </summary>
        private readonly byte[] entropy = System.Text.Encoding.Unicode.GetBytes("ENTROPY_PLACEHOLDER");


        /// <summary>
        /// Convenience constructor that uses a concrete RegistryOperator; the two-argument overload
        /// lets callers supply their own registry operator.
        /// </summary>
        public AccessTokenRepository(IStringEncryptor stringEncryptor)
            : this(new RegistryOperator(), stringEncryptor)
        {
        }

        public AccessTokenRepository(IRegistryOperator registryOperator, IStringEncryptor stringEncryptor)
        {
            this.registryOperator = registryOperator;
            this.stringEncryptor = stringEncryptor;
        }

        public void SetAccessToken(AccessTokenResponse accessToken)
        {
            this.SetAccessToken(accessToken.AccessToken, accessToken.RefreshToken);
        }

        /// <summary>
        /// Returns null when the key is missing or when either value is missing or is not a string,
        /// because the "as string" cast turns non-string data into null; a half-filled response is
        /// never returned.
        /// </summary>
        public AccessTokenResponse GetAccessToken()
        {
            IRegistryKey registryKey = this.registryOperator.OpenRegistryKey(RegistryRoot.CurrentUser, RegistryPlatform.Default, TelerikRegistryKeyName);
            if (registryKey == null)
            {
                return null;
            }

            AccessTokenResponse result = new AccessTokenResponse();

            string encryptedAccessToken = registryKey.GetValue(AccessTokenValueName) as string;
            if (encryptedAccessToken == null)
            {
                return null;
            }
            result.AccessToken = this.stringEncryptor.Decrypt(encryptedAccessToken, this.entropy);

            string encryptedRefreshToken = registryKey.GetValue(RefreshTokenValueName) as string;
            if (encryptedRefreshToken == null)
            {
                return null;
            }
            result.RefreshToken = this.stringEncryptor.Decrypt(encryptedRefreshToken, this.entropy);

            return result;
        }

        /// <summary>
        /// Writes encrypted empty strings through the normal write path, so both values stay
        /// present in the registry rather than being removed.
        /// </summary>
        public void ClearAccessToken()
        {
            this.SetAccessToken(string.Empty, string.Empty);
        }

        private void SetAccessToken(string accessToken, string refreshToken)
        {
            // CreateRegistryKey is used instead of OpenRegistryKey so the first save works even
            // when the key does not exist yet.
            IRegistryKey registryKey = this.registryOperator.CreateRegistryKey(RegistryRoot.CurrentUser, RegistryPlatform.Default, TelerikRegistryKeyName);

            string encryptedAccessToken = this.stringEncryptor.Encrypt(accessToken, this.entropy);
            registryKey.SetValue(AccessTokenValueName, encryptedAccessToken);

            string encryptedRefreshToken = this.stringEncryptor.Encrypt(refreshToken, this.entropy);
            registryKey.SetValue(RefreshTokenValueName, encryptedRefreshToken);
        }
    }
}
