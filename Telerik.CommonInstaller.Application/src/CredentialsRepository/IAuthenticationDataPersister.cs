/*
 * Declares save, read and clear calls for two kinds of stored authentication data, login and
 * registration. Each kind has two forms: a mail and cookie pair read back as a UserCredential, or
 * an AccessTokenResponse in the methods ending in New.
 */
using Telerik.CommonInstaller.DataModels;
using Telerik.WebSite.DataContracts;

namespace Telerik.CommonInstaller.Application.CredentialsRepository
{
    /// <summary>
    /// Keeps the login and registration data, old and new, between runs.
    /// </summary>
    public interface IAuthenticationDataPersister
    {
        /// <summary>
        /// Takes the mail and cookie separately; ReadLoginData returns them together as one
        /// UserCredential.
        /// </summary>
        void SaveLoginData(string mail, string cookie);

        UserCredential ReadLoginData();

        void ClearLoginData();

        void SaveRegistrationData(string mail, string cookie);

        UserCredential ReadRegistrationData();

        void ClearRegistrationData();

        /// <summary>
        /// Keeps the whole token response, unlike SaveLoginData, which takes only a mail and
        /// cookie.
        /// </summary>
        void SaveLoginDataNew(AccessTokenResponse accessToken);

        AccessTokenResponse ReadLoginDataNew();

        void ClearLoginDataNew();

        void SaveRegistrationDataNew(AccessTokenResponse accessTokenResponse);

        AccessTokenResponse ReadRegistrationDataNew();

        void ClearRegistrationDataNew();
    }
}
