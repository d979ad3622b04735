/*
 * Stores and reads the installer's sign-in and registration credentials in two places. The older
 * login mail/token pair goes to an injected user credential repository. Registration data and the
 * newer access/refresh token pairs go to named values under the current user's Software\Telerik
 * registry key. Every registry write goes through SetRegisryValue, which encrypts with the entropy
 * field, and every read goes through GetRegistryValue, which decrypts with the same bytes. Read
 * methods return null when the stored data is missing, and Clear methods overwrite values with
 * encrypted empty strings rather than deleting them.
 */
namespace Telerik.CommonInstaller.Application.CredentialsRepository
{
    using Telerik.CommonInstaller.DataModels;
    using Telerik.WebSite.DataContracts;

    internal class AuthenticationDataPersister : IAuthenticationDataPersister
    {
        /// <summary>
        /// The parameterless constructor supplies the concrete repository, registry operator and a
        /// Unicode string encryptor. The other constructor accepts any implementations of the
        /// three.
        /// </summary>
        public AuthenticationDataPersister() : this(new UserCredentialRepository(), new Telerik.CommonInstaller.SystemWrappers.Registry.RegistryOperator(), new Application.Encryption.StringEncryptor(System.Text.Encoding.Unicode))
        {
        }
        /// <summary>
        /// These same bytes are passed to both Encrypt and Decrypt, so writing and reading must
        /// keep this value in step.
        /// </summary>
        private readonly byte[] entropy = System.Text.Encoding.Unicode.GetBytes("ENTROPY_PLACEHOLDER");

        /// <summary>
        /// Every registry value below is kept under this key in HKEY_CURRENT_USER, opened with the
        /// Windows32Bit platform setting.
        /// </summary>
        private const string TelerikRegistryKeyName = @"Software\Telerik";
        /// <summary>
        /// Each of these names is stored as its own encrypted string value: the newer login and
        /// registration token pairs, and the older registration mail and token.
        /// </summary>
        private const string AccessTokenValueName = "AccessToken";
        private const string RefreshTokenValueName = "RefreshToken";
        private const string RegistrationAccessTokenValueName = "RegistrationAccessToken";
        private const string RegistrationRefreshTokenValueName = "RegistrationRefreshToken";
        private const string RegistrationMailValueName = "RegistrationAccountMail";
        private const string RegistrationTokenValueName = "RegistrationAccountToken";
        
        private readonly IUserCredentialRepository userCredentialRepository;
        private readonly Telerik.CommonInstaller.SystemWrappers.Registry.Interfaces.IRegistryOperator registryOperator;
        private readonly Application.Encryption.IStringEncryptor stringEncryptor;

        public AuthenticationDataPersister(IUserCredentialRepository userCredentialRepository, Telerik.CommonInstaller.SystemWrappers.Registry.Interfaces.IRegistryOperator registryOperator, Encryption.IStringEncryptor stringEncryptor)
        {
            this.userCredentialRepository = userCredentialRepository;
            this.registryOperator = registryOperator;
            this.stringEncryptor = stringEncryptor;
        }

        public void SaveLoginData(string mail, string cookie)
        {
            userCredentialRepository.SetCredential(mail, cookie);
        }

        /// <summary>
        /// Returns null when the repository's credential has no name. Otherwise it sets
        /// IsRemembered on the returned object itself, true only when a hashed key is present.
        /// </summary>
        public UserCredential ReadLoginData()
        {
            var credential = userCredentialRepository.GetCredential();
            if (string.IsNullOrEmpty(credential.Name))
            {
                return null;
            }
            var isRemembered = !string.IsNullOrEmpty(credential.HashedKey);
            credential.IsRemembered = isRemembered;
            return credential;
        }

        public void ClearLoginData()
        {
            userCredentialRepository.ClearCredential();
        }

        /// <summary>
        /// Mail and token are written as two separate values. If encryption of either one returns
        /// null, that value keeps its previous content.
        /// </summary>
        public void SaveRegistrationData(string mail, string cookie)
        {
            this.SetRegisryValue(RegistrationMailValueName, mail);
            this.SetRegisryValue(RegistrationTokenValueName, cookie);
        }

        public UserCredential ReadRegistrationData()
        {
            var mail = this.GetRegistryValue(RegistrationMailValueName);
            // Only a missing key or a missing or non-string value yields null here. A stored value
            // that decrypts to an empty string passes this check.
            if (mail == null)
            {
                return null;
            }
            var token = this.GetRegistryValue(RegistrationTokenValueName);
            // The token may be absent while the mail exists; then HashedKey is null and
            // IsRemembered is false.
            var isRemembered = !string.IsNullOrEmpty(token);

            var userCredential = new UserCredential()
                {
                    Name = mail,
                    HashedKey = token, 
                    IsRemembered = isRemembered
                };
            return userCredential;
        }

        public void ClearRegistrationData()
        {
            this.SetRegisryValue(RegistrationMailValueName, string.Empty);
            this.SetRegisryValue(RegistrationTokenValueName, string.Empty);
        }

        public void SaveLoginDataNew(AccessTokenResponse accessToken)
        {
            this.SetRegisryValue(AccessTokenValueName, accessToken.AccessToken);
            this.SetRegisryValue(RefreshTokenValueName, accessToken.RefreshToken);
        }

        public AccessTokenResponse ReadLoginDataNew()
        {
            var accessToken = this.GetRegistryValue(AccessTokenValueName);
            // Both tokens must be present. A missing refresh token makes the whole result null
            // even when an access token is stored.
            if (accessToken == null)
            {
                return null;
            }
            var refreshToken = this.GetRegistryValue(RefreshTokenValueName);
            if (refreshToken == null)
            {
                return null;
            }
            var accessTokenResponse = new AccessTokenResponse()
            {
                AccessToken = accessToken,
                RefreshToken = refreshToken
            };
            return accessTokenResponse;
        }

        public void ClearLoginDataNew()
        {
            this.SetRegisryValue(AccessTokenValueName, string.Empty);
            this.SetRegisryValue(RefreshTokenValueName, string.Empty);
        }

        public void SaveRegistrationDataNew(AccessTokenResponse accessTokenResponse)
        {
            this.SetRegisryValue(RegistrationAccessTokenValueName, accessTokenResponse.AccessToken);
            this.SetRegisryValue(RegistrationRefreshTokenValueName, accessTokenResponse.RefreshToken);
        }

        /// <summary>
        /// Same logic as ReadLoginDataNew, but over the registration value names.
        /// </summary>
        public AccessTokenResponse ReadRegistrationDataNew()
        {
            var accessToken = this.GetRegistryValue(RegistrationAccessTokenValueName);
            if (accessToken == null)
            {
                return null;
            }
            var refreshToken = this.GetRegistryValue(RegistrationRefreshTokenValueName);
            if (refreshToken == null)
            {
                return null;
            }
            var accessTokenResponse = new AccessTokenResponse()
            {
                AccessToken = accessToken,
                RefreshToken = refreshToken
            };
            return accessTokenResponse;
        }

        public void ClearRegistrationDataNew()
        {
            this.SetRegisryValue(RegistrationAccessTokenValueName, string.Empty);
            this.SetRegisryValue(RegistrationRefreshTokenValueName, string.Empty);
        }

        /// <summary>
        /// Creates the key when needed, then encrypts and writes. A null result from Encrypt skips
        /// the write without error, leaving any older value in place.
        /// </summary>
        private void SetRegisryValue(string valueName, string value)
        {
            var telerikRegistryKey = this.registryOperator.CreateRegistryKey(SystemWrappers.Registry.RegistryRoot.CURRENT_USER, SystemWrappers.Registry.RegistryPlatform.Windows32Bit, TelerikRegistryKeyName);
            var encryptedValue = stringEncryptor.Encrypt(value, entropy);
            if (encryptedValue != null)
            {
                telerikRegistryKey.SetValue(valueName, encryptedValue);
            }
        }
        /// <summary>
        /// Opens the key without creating it, so a user who never saved anything gets null rather
        /// than a new empty key.
        /// </summary>
        private string GetRegistryValue(string valueName)
        {
            var telerikRegistryKey = this.registryOperator.OpenRegistryKey(SystemWrappers.Registry.RegistryRoot.CURRENT_USER, SystemWrappers.Registry.RegistryPlatform.Windows32Bit, TelerikRegistryKeyName);
            if (telerikRegistryKey == null)
            {
                return null;
            }
            var encryptedValue = telerikRegistryKey.GetValue(valueName) as string;
            if (encryptedValue == null)
            {
                return null;
            }
            var value = stringEncryptor.Decrypt(encryptedValue, entropy);
            return value;
        }
    }
}
